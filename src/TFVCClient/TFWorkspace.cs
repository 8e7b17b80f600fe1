/*
 * Gives COM callers a workspace's operations for mapping, downloading, pending changes and
 * checking in, each passed straight to the wrapped Workspace. The Get methods always return true,
 * so a failure shows up only as an exception. Changes made through the Pend methods are read back
 * with GetPendingChanges and then handed to CheckIn as a TFPendingChanges.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{
    [Guid("43488FBA-821E-45eb-9041-7FC9AA92FDAA")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    // Redundant interface class to provide access 
    // to internals of the Microsoft.TeamFoundation.VersionControl.Client.Workspace class
    public class TFWorkspace:MarshalByRefObject
    {
        private Workspace workspace;
        public TFWorkspace(Workspace nativeWorkspace)
        {
            workspace = nativeWorkspace;
        }

        public void Map( string serverPath, string localPath )
        {
            workspace.Map( serverPath, localPath );
        }

        /// <summary>
        /// Takes no path and applies the workspace's own get, unlike the variants below it.
        /// </summary>
        public bool Get()
        {
            workspace.Get();
            return true;
        }

        /// <summary>
        /// Fetches everything under the path at the latest version and overwrites local files.
        /// </summary>
        public bool GetSpecial(String path)
        {
            workspace.Get(new GetRequest(path, RecursionType.Full, VersionSpec.Latest), GetOptions.Overwrite);
            return true;
        }

        /// <summary>
        /// Works like GetSpecial, but fetches the versions that the named label records within its
        /// scope.
        /// </summary>
        public bool GetLabeled(String path, String labelName, String labelScope)
        {
            workspace.Get(new GetRequest(path, RecursionType.Full, new LabelVersionSpec(labelName, labelScope)),GetOptions.Overwrite);
            return true;
        }

        /// <summary>
        /// Works like GetSpecial, but fetches the versions that were current at the given date.
        /// </summary>
        public bool GetDated(String path, DateTime date)
        {
            workspace.Get(new GetRequest(path, RecursionType.Full, new DateVersionSpec(date)), GetOptions.Overwrite);
            return true;
        }

        /// <summary>
        /// Passing true makes the add recursive under the path. As with the other Pend methods, the
        /// result is the count of changes pended.
        /// </summary>
        public int PendAddRecursive(String path)
        {
            return workspace.PendAdd(path, true);
        }
        public int PendAdd(String path)
        {
            return workspace.PendAdd(path);
        }
        public int PendAdd(String[] paths)
        {
            return workspace.PendAdd(paths);
        }
        public int PendDelete(string path)
        {
            return workspace.PendDelete( path );
        }

        public int PendDelete(string[] paths)
        {
            return workspace.PendDelete(paths);
        }

        public int PendEdit(string path)
        {
            return workspace.PendEdit( path );
        }

        public int PendEdit(string[] paths)
        {
            return workspace.PendEdit(paths);
        }

        /// <summary>
        /// Submits exactly the array that changes holds, for example the set that GetPendingChanges
        /// returned.
        /// </summary>
        public int CheckIn( TFPendingChanges changes, string comment)
        {
            return workspace.CheckIn(changes.GetNative(), comment);
        }

        public int PendBranch(string sourcePath, string targetPath)
        {
            // Branches from the latest version, takes no lock and leaves local files unchanged.
            return workspace.PendBranch(sourcePath, targetPath, VersionSpec.Latest, LockLevel.None, false);
        }

        public int PendBranchLabel(string sourcePath, string targetPath, string labelName, string labelScope, bool updateDisk)
        {
            // Works like PendBranch, but branches from a label's version and lets the caller
            // choose whether local files are updated.
            return workspace.PendBranch(sourcePath, targetPath, new LabelVersionSpec(labelName, labelScope),LockLevel.None, updateDisk);
        }

        public int Undo(string item)
        {
            return workspace.Undo(item);
        }

        public string Name()
        {
            return workspace.Name;
        }

        public string OwnerName()
        {
            return workspace.OwnerName;
        }

        public TFPendingChanges GetPendingChanges()
        {
            return new TFPendingChanges(workspace.GetPendingChanges());
        }

        public TFPendingChanges GetPendingChanges(string item)
        {
            // Full recursion includes every pending change at or below the item.
            return new TFPendingChanges(workspace.GetPendingChanges(item, RecursionType.Full));
        }

        public string GetServerItemForLocalItem(string localItem)
        {
            return workspace.GetServerItemForLocalItem(localItem);
        }
    }
}
