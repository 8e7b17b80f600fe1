/*
 * Exposes the server path and changeset id of one version-control item to COM callers.
 * TFBranchTreeItem uses it for the two ends of a branch.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
namespace Interop.TFSVCClient
{
    [Guid("080C0831-ED59-4de8-A36F-6C2CF0CAC9A3")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TFItem:MarshalByRefObject
    {
        private Item native;
        public TFItem(Item item)
        {
            native = item;
        }

        public string ServerItem()
        {
            return native.ServerItem;
        }

        public Int32 ChangesetId()
        {
            return native.ChangesetId;
        }
    }
}
