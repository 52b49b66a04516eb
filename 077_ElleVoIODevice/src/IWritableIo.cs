/*
 * Writes count bytes from buffer, starting at offset. The flag defaults to false.
 */
namespace ElleVo.IODevice
{
    public interface IWritableIo
    {
        void WriteData(byte[] buffer, int offset, int count, bool overrideDeactivated = false);
    }
}
