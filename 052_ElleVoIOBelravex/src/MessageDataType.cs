/*
 * Message formats a decode strategy reports; CdeDecodeStrategy reports CDE.
 */
namespace ElleVo.IO.Belravex
{
    internal enum MessageDataType
    {
        CDE,
        LCE
    }
}
