/*
 * Wraps one node of a branch-history tree for COM callers. Parent moves up the tree and Children
 * moves down it, and FromItem and ToItem read the two ends of the branch that the node records.
 * Each call builds a new wrapper around the node it reaches.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{
    [Guid("444D8424-B1CF-456e-9053-2F0E79DDE2F6")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TFBranchTreeItem:MarshalByRefObject
    {
        private BranchHistoryTreeItem native;
        public TFBranchTreeItem(BranchHistoryTreeItem item)
        {
            native = item;
        }

        public TFBranchTreeItem Parent()
        {
            // At the tree root there is no parent, so this returns null rather than wrapping a
            // null node.
            if ( native.Parent != null )
                return new TFBranchTreeItem(native.Parent);
            return null;
        }

        public TFBranchTreeItems Children()
        {
            return new TFBranchTreeItems(native.Children);
        }

        public TFItem FromItem()
        {
            return new TFItem(native.Relative.BranchFromItem);
        }

        public TFItem ToItem()
        {
            return new TFItem(native.Relative.BranchToItem);
        }
    }
}
