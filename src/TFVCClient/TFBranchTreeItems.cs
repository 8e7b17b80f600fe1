/*
 * Exposes an indexed list of branch-history tree nodes to COM callers through Count and Get. Each
 * Get wraps the chosen node in a new TFBranchTreeItem.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using System.Collections;
namespace Interop.TFSVCClient
{
    [Guid("E88985D3-2BED-4d0a-9510-37183C927ECC")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TFBranchTreeItems:MarshalByRefObject
    {
        private BranchHistoryTreeItem[] native;
        /// <summary>
        /// Keeps the caller's array itself rather than a copy of it.
        /// </summary>
        public TFBranchTreeItems(BranchHistoryTreeItem[] items)
        {
            native = items;
        }
        /// <summary>
        /// Copies the collection into a new array, so later changes to the source are not seen
        /// here. Every element must be a BranchHistoryTreeItem for CopyTo to succeed.
        /// </summary>
        public TFBranchTreeItems(ICollection items)
        {
            native = new BranchHistoryTreeItem[items.Count];
            items.CopyTo(native, 0);
        }
    
        public int Count()
        {
            return native.Length;
        }

        public TFBranchTreeItem Get(int index)
        {
            // An index outside 0 to Count() - 1 throws.
            return new TFBranchTreeItem(native[index]);
        }
    }
}
