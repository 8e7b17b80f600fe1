/*
 * Exposes a label's name, comment and last-modified date to COM callers. It also looks up which
 * changeset the label pins for a given server path.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{
    [Guid("10C316E8-FE87-440b-9EF9-2AC0C2D3ED64")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TFLabel:MarshalByRefObject
    {
        private VersionControlLabel native;
        public TFLabel(VersionControlLabel label)
        {
            native = label;
        }

        public String Name()
        {
            return native.Name;     
        }

        public String Comment()
        {
            return native.Comment;
        }

        public DateTime ModifiedDate()
        {
            return native.LastModifiedDate;
        }

        /// <summary>
        /// Scans the label's items in order using an exact, case-sensitive match and returns the
        /// first hit. It returns 0 when nothing matches. The items are present only when the label
        /// was queried with items included, as QueryLabels does.
        /// </summary>
        public int RequestChangesetID( String serverItem )
        {
            foreach (Item item in native.Items)
            {
                if (item.ServerItem == serverItem)
                    return item.ChangesetId;
            }
            return 0;
        }
    }
}
