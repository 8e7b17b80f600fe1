/*
 * Holds an array of workspaces that COM callers can count and index, and each Get wraps the chosen
 * one in a new TFWorkspace. GetNative returns the stored array itself.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{
    [Guid("A20AEE74-A0DB-49b7-81F8-ACD0EAD778AA")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    // Same as TFPendingChanges
    public class TFWorkspaces:MarshalByRefObject
    {
        private Workspace[] workspaces;
        public TFWorkspaces(Workspace[] nativeWorkspaces)
        {
            workspaces = nativeWorkspaces;
        }

        public int Count()
        {
            return workspaces.Length;
        }

        public TFWorkspace Get(int index)
        {
            return new TFWorkspace(workspaces[index]);
        }

        public Workspace[] GetNative()
        {
            return workspaces;
        }
    }
}
