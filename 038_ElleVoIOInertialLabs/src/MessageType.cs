/*
 * Separates command messages from transferred data, with values 0 and 1 in declaration order.
 */
namespace ElleVo.IO.InertialLabs
{
    internal enum MessageType
    {
        Command,
        TransferredData
    }
}
