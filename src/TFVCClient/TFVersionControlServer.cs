/*
 * Wraps the version-control service for COM callers and is where workspaces, history, labels and
 * branch trees are obtained, each in its own wrapper type. It can also test whether a server item
 * exists, and can create and delete labels. The constructor hooks the service's non-fatal error
 * event, so such errors surface as exceptions thrown from the handler instead of being ignored.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{
    [Guid("3CD3EDA9-6AF0-48e8-8E07-CA177ABB4F74")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TFVersionControlServer:MarshalByRefObject
    {
        private VersionControlServer versionControl;
        public TFVersionControlServer(VersionControlServer versionControlServer)
        {
            versionControl = versionControlServer;
            versionControl.NonFatalError += new ExceptionEventHandler(NonFatalError);
        }

        public String AuthenticatedUser()
        {
            return versionControl.AuthenticatedUser;
        }

        public TFWorkspace GetWorkspace(String workspaceName, String workspaceOwner)
        {
            return new TFWorkspace(versionControl.GetWorkspace(workspaceName, workspaceOwner));
        }

        public TFWorkspaces QueryWorkspaces(String workspaceOwner)
        {
            // Leaving the workspace name and computer null means those filters are not applied, so
            // every workspace of the owner comes back.
            return new TFWorkspaces(versionControl.QueryWorkspaces(null, workspaceOwner, null));
        }

        public TFWorkspace GetWorkspaceByPath(String localPath)
        {
            return new TFWorkspace(versionControl.GetWorkspace(localPath));
        }

        public TFChangesets QueryHistory(String path)
        {
            // Queries the path alone, without recursion and for any user. The range runs from
            // changeset 1 through the latest, the count is capped only at Int32.MaxValue, and the
            // changes of each changeset are included.
            return new TFChangesets(versionControl.QueryHistory(path, VersionSpec.Latest, 0, RecursionType.None, null, new ChangesetVersionSpec(1), VersionSpec.Latest, Int32.MaxValue, true, false));
        }

        public TFLabels QueryLabels(String scope)
        {
            // A null name and owner match every label in the scope. Items are included here
            // because TFLabel.RequestChangesetID relies on them.
            return new TFLabels(versionControl.QueryLabels(null, scope, null, true));
        }

        public TFBranchTreeItems GetBranchTree(String item)
        {
            // Only one item spec is sent, so only the first row of the result is used.
            return new TFBranchTreeItems(versionControl.GetBranchHistory(new ItemSpec[] { new ItemSpec(item, RecursionType.None) }, VersionSpec.Latest)[0]);
        }


        public bool ServerItemExists(string path)
        {
            return versionControl.ServerItemExists(path, ItemType.Any);
        }

        /// <summary>
        /// Uses the server failure's message when one is present, and otherwise rethrows the
        /// exception carried by the event.
        /// </summary>
        private void NonFatalError(Object sender, ExceptionEventArgs e)
        {
            if (e.Failure != null)
                throw new Exception(e.Failure.Message);
            throw e.Exception;
        }


        public void CreateLabel(String path, String name)
        {
            // The label is given empty strings for its three other values.
            VersionControlLabel label = new VersionControlLabel(versionControl, name, "", "", "");
            // Full recursion labels every item under the path, each at its latest version.
            ItemSpec itemSpec = new ItemSpec(path, RecursionType.Full);
            LabelItemSpec[] items = new LabelItemSpec[]{new LabelItemSpec(itemSpec, VersionSpec.Latest, false)};
            versionControl.CreateLabel( label, items, LabelChildOption.None );
        }

        public void RemoveLabel(String scope, String name)
        {
            // The native call takes the name before the scope, which is the reverse of this
            // method's parameter order.
            versionControl.DeleteLabel(name, scope);
        }
    }
}
