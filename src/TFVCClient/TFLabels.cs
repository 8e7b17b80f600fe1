/*
 * Exposes an indexed list of labels to COM callers through Count and Get. Each Get wraps the
 * chosen label in a new TFLabel.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace Interop.TFSVCClient
{
    [Guid("F7BBEA14-84B8-4d27-B17A-B0D9FDC4640E")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class TFLabels:MarshalByRefObject
    {
        private VersionControlLabel[] native;
        public TFLabels(VersionControlLabel[] labels)
        {
            native = labels;
        }

        public int Count()
        {
            return native.Length;
        }

        public TFLabel Get(int index)
        {
            // An index outside 0 to Count() - 1 throws.
            return new TFLabel(native[index]);
        }
    }
}
