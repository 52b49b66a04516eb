/*
 * Lets a caller set the size of a resource's receive buffer.
 */
namespace ElleVo.IODevice.IO
{
    public interface IConfigurableStreamResource
    {
        void SetReceiveBufferSize(int size);
    }
}
