/*
 * Maps a bool to one of two frozen bitmap images, pass for true and error for false. Both images
 * are loaded once, when the type is first used, and every instance shares them. Any value that is
 * not a bool, null included, gets the error image, and converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Devices.Converters
{

    /// <summary>
    /// Provide different images when given a Boolean Value pair 
    /// </summary>
    [ValueConversion(typeof(bool), typeof(System.Windows.Media.ImageSource))]
    public class CachedBoolToImageConverter : IValueConverter
    {
        /// <summary>
        /// Holds both keys from the static constructor onward, so the lookups in Convert cannot
        /// miss.
        /// </summary>
        private static readonly Dictionary<bool, ImageSource> _cache;

        static CachedBoolToImageConverter()
        {
            _cache = new Dictionary<bool, ImageSource>();
            _cache[true] = LoadImage("img48_48/pass.png");
            _cache[false] = LoadImage("img48_48/Error.png");
        }

        public object Convert(object value,
              Type targetType,
              object parameter,
              CultureInfo culture)
        {
            if (value is bool)
            {
                bool key = (bool)value;
                return _cache[key];
            }
            else
            {
                // Non-bool input shows the error image instead of throwing.
                return _cache[false];
            }
        }

        public object ConvertBack(object value,
              Type targetType,
              object parameter,
              CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static ImageSource LoadImage(string path)
        {
            // The path is appended under the resource library's images folder, so
            // "img48_48/pass.png" resolves to component/images/img48_48/pass.png.
            BitmapImage image =
                new BitmapImage(new Uri(@"pack://application:,,,/ElleVo.ResourceLibrary;component/images/" + path));
            // Freezing makes the shared bitmap read-only, so the same instance can be used from
            // any thread.
            image.Freeze();
            return image;
        }

    }
}
