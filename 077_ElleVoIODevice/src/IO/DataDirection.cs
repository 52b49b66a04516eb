/*
 * The direction of a data flow: received or transmitted.
 */
namespace ElleVo.IODevice.IO
{
    public enum DataDirection
    {
        Receive,
        Transmit
    }
}
