/*
 * Exposes the kind, the kind's name and the file name of one pending change to COM callers.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{

    [Guid("F846B12D-782E-4aa1-9781-C77398BC6520")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    // This is a redundant interface class to provide access 
    // to internals of the Microsoft.TeamFoundation.VersionControl.Client.PendingChange class
    public class TFPendingChange:MarshalByRefObject
    {
        private PendingChange change;
        public TFPendingChange(PendingChange pendingChange)
        {
            change = pendingChange;
        }

        public TFChangeType ChangeType()
        {
            // The cast keeps the native change type's underlying number as it is, with no mapping.
            // A value that combines several kinds stays combined.
            return (TFChangeType)change.ChangeType;
        }

        public String ChangeTypeName()
        {
            return change.ChangeTypeName;
        }

        public String FileName()
        {
            return change.FileName;
        }
    }
}
