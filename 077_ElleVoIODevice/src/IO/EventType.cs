/*
 * Two event kinds: insertion and removal.
 */
namespace ElleVo.IODevice.IO
{
    public enum EventType
    {
        Insertion,
        Removal
    }
}
