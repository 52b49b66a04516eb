/*
 * A one-way WPF multi-value converter that turns bound values into an icon element. An image
 * source becomes a 16 by 16 Image; otherwise a symbol string becomes a TextBlock in a chosen font
 * family.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ElleVo.Framework.Converters
{
    public class IconConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Create a symbol or image item for a ribbon menu
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects at least two values, with index 0 an image source and index 1 a symbol
            // string; a shorter array throws.
            var imageSource = values[0] as ImageSource;
            var symbol = values[1] as string;
            string fontFamily = "Segoe UI Symbol";
            if(values.Count() > 2)
            {
                // A third value that is not a string keeps the default family name.
                fontFamily = values[2] as string ?? fontFamily;
            }
            // The image wins when both are set. For example, values {null, "A"} skip this branch
            // and yield a TextBlock showing "A" in the default family.
            if (imageSource != null)
            {
                return new Image()
                {
                    Source = imageSource,
                    Height = 16,
                    Width = 16
                };
            }
            else if (symbol != null)
            {
                return new TextBlock()
                {
                    Text = symbol,
                    FontFamily = new FontFamily(fontFamily)
                };
            }
            // Neither value is usable, so the binding receives null and shows nothing.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
