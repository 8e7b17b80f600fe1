/*
 * Lists version-control change kinds as distinct bit values, so one value can combine several
 * kinds.
 */
namespace Interop.TFSVCClient
{
    public enum TFChangeType : int
    {
        None = 1,
        Add = 2,
        Edit = 4,
        Encoding = 8,
        Rename = 16,
        Delete = 32,
        Undelete = 64,
        Branch = 128,
        Merge = 256,
        Lock = 512,
    }
}
