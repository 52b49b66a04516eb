/*
 * Takes a byte buffer with an offset and a count, in the same shape as Stream.Write.
 */
namespace ElleVo.Common.Interfaces
{
    public interface IStreamWriter
    {
        void Write(byte[] buffer, int offset, int count);
    }
}
