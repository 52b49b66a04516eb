/*
 * Names the kinds of message data a decode strategy reports.
 */
namespace ElleVo.IO.Zupt
{
    enum MessageDataType
    {
        HaloCAM,
    }
}
