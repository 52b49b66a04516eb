using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.NavViewCore.Visualizations
{
    /// <summary>
    /// Images used as raster objects, decoded once per file while it is unchanged and frozen, so one
    /// image serves every view and thread.
    /// </summary>
    public static class ImageSourceRepository
    {
        private static readonly ConcurrentDictionary<string, (DateTime written, ImageSource image)> Cache =
            new ConcurrentDictionary<string, (DateTime, ImageSource)>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The image in the file; throws when the name is empty, the file is missing or it is not an
        /// image.
        /// </summary>
        public static ImageSource LoadImageSource(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("No image file given.", nameof(fileName));
            }

            var fullPath = Path.GetFullPath(fileName);
            var written = File.GetLastWriteTimeUtc(fullPath);
            if (Cache.TryGetValue(fullPath, out var cached) && cached.written == written)
            {
                return cached.image;
            }

            var image = new BitmapImage();
            using (var stream = File.OpenRead(fullPath))
            {
                image.BeginInit();
                // The whole file is read now, so the file is not kept open.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }

            image.Freeze();
            Cache[fullPath] = (written, image);
            return image;
        }
    }
}
