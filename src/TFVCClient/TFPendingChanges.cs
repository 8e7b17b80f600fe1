/*
 * Holds an array of pending changes that COM callers can count and index. GetNative hands back the
 * same array so that TFWorkspace.CheckIn can submit it.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{
    [Guid("84AE7D4F-C05B-4f71-B093-4500E0964E9C")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    // Redundant interface class to provide access to Microsoft.TeamFoundation.VersionControl.Client.PendingChange[]
    public class TFPendingChanges:MarshalByRefObject
    {
        private PendingChange[] changes;
        public TFPendingChanges(PendingChange[] pendingChanges)
        {
            changes = pendingChanges;
        }

        public int Count()
        {
            return changes.Length;
        }

        public TFPendingChange Get(int index)
        {
            return new TFPendingChange(changes[index]);
        }

        /// <summary>
        /// Returns the stored array itself, so any edits to it change what a later CheckIn submits
        /// through this object.
        /// </summary>
        public PendingChange[] GetNative()
        {
            return changes;
        }
    }
}
