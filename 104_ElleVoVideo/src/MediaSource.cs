/*
 * Kinds of source a channel's video can come from.
 */
namespace ElleVo.Video
{
    internal enum MediaSource
    {
        Device,
        File,
        Network
    }
}
