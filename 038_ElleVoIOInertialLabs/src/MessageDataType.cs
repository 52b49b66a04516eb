/*
 * Names two kinds of message data, with implicit values 0 and 1.
 */
namespace ElleVo.IO.InertialLabs
{
    internal enum MessageDataType
    {
        OPVT,
        OPVTHSSHR
    }
}
