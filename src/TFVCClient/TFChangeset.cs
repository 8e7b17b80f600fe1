/*
 * Exposes the id, committer, comment and creation date of one changeset to COM callers. Each value
 * is read from the wrapped Changeset at the moment of the call.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{
    [Guid("AD6B4072-1356-4068-AC7C-4B0CBF762867")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TFChangeset:MarshalByRefObject
    {
        private Changeset native;
        public TFChangeset(Changeset change)
        {
            native = change;
        }

        /// <summary>
        /// The changeset id is what gets reported as the revision number.
        /// </summary>
        public Int32 Revision()
        {
            return native.ChangesetId;
        }

        /// <summary>
        /// The author comes from the committer field of the changeset.
        /// </summary>
        public String Author()
        {
            return native.Committer;
        }

        public String Comment()
        {
            return native.Comment;
        }

        public DateTime CreationDate()
        {
            return native.CreationDate;
        }
    }
}
