/*
 * Adds every file under the folder given on the command line to a new TFVC workspace, checks them
 * in, labels the server folder and prints, for each local file, the changeset the label holds for
 * it. The workspace is made on the server side through the Team Foundation object model, then
 * found again by name and owner through TFServer, so both must use the same URL and user. The
 * mapping has to come before the pending adds, since local paths become server paths through it.
 */
using System;
using System.IO;
using Interop.TFSVCClient;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace TFVCClientExample
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: mono TFVCClientExample.exe <folder>");
                return 1;
            }
            string url = "http://localhost:8080/tfs", user = Environment.UserName, folder = Path.GetFullPath(args[0]);
            // Server-side set-up, as `tf workspace /new` would do on a real server.
            ((VersionControlServer)new TeamFoundationServer(url, null).GetService(typeof(VersionControlServer))).CreateWorkspace("Example", user);

            TFServer server = new TFServer();
            server.Authenticate(url, user, "");
            TFVersionControlServer versionControl = server.GetVersionControlServer();
            TFWorkspace workspace = versionControl.GetWorkspace("Example", user);
            workspace.Map("$/Example", folder);
            workspace.PendAddRecursive(folder);
            TFPendingChanges changes = workspace.GetPendingChanges();
            for (int i = 0; i < changes.Count(); i++)
                Console.WriteLine(changes.Get(i).ChangeTypeName() + " " + changes.Get(i).FileName());
            Console.WriteLine("checked in as changeset " + workspace.CheckIn(changes, "Example files"));

            versionControl.CreateLabel("$/Example", "ExampleLabel");
            TFLabel label = versionControl.QueryLabels("$/Example").Get(0);
            // Directory.GetFiles returns full paths under the mapped folder, so each one converts
            // back to a $/Example path.
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                string item = workspace.GetServerItemForLocalItem(file);
                Console.WriteLine(label.Name() + ": " + item + " at changeset " + label.RequestChangesetID(item));
            }
            return 0;
        }
    }
}
