using System.IO;
using System.IO.Compression;
using System.Text;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Text packed for the wire: UTF-8 bytes in gzip format, and back.
/// </summary>
public static class Compression
{
    /// <summary>
    /// Gzips the UTF-8 bytes of value; a null value is taken as the empty string.
    /// </summary>
    public static byte[] CompressString(string value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
        using (var memoryStream = new MemoryStream())
        {
            using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gzipStream.Write(bytes, 0, bytes.Length);
            }
            // Read after the gzip stream is closed, which writes the last block and the footer.
            return memoryStream.ToArray();
        }
    }

    /// <summary>
    /// Reverses <see cref="CompressString"/>. Data that is not gzip throws
    /// <see cref="InvalidDataException"/>.
    /// </summary>
    public static string DecompressString(byte[] compressed)
    {
        using (var memoryStream = new MemoryStream(compressed))
        using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
        using (var destination = new MemoryStream())
        {
            gzipStream.CopyTo(destination);
            return Encoding.UTF8.GetString(destination.ToArray());
        }
    }
}
