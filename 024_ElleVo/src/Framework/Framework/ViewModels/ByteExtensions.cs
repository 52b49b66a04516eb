/*
 * Converts between byte counts and megabytes of 1,048,576 bytes; the reverse cast drops fractional
 * bytes.
 */
namespace ElleVo.Framework.Framework.ViewModels
{
    static class ByteExtensions
    {
        public static double BytesToMegaBytes(this int bytes)
        {
            return bytes / (1024.0 * 1024.0);
        }
        public static int MegaBytesToBytes(this double megaBytes)
        {
            return (int)(megaBytes * 1024 * 1024);
        }
    }
}
