using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace ElleVo.IODevice.Converters
{
    /// <summary>
    /// One-way converter: raw bytes become one hex-editor-style line.
    /// </summary>
    [ValueConversion(typeof(byte[]), typeof(string))]
    public class ByteArrayToHexStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives null, so an empty binding shows nothing instead of failing.
            if (value == null)
            {
                return null;
            }
            if (!(value is byte[]))
            {
                throw new ArgumentException("'value' must be a byte array.");
            }
            byte[] arrBytes = (byte[])value;

            // For example bytes 0x41 0x0D become "41 0D".
            string hexDisplayString =     BitConverter.ToString(arrBytes).Replace('-',' ');
            
            // CR and LF become dots so the text part stays on one line; other bytes are decoded as
            // UTF-8 and may show as replacement characters.
            string asciiString = Encoding.UTF8.GetString( arrBytes, 0, arrBytes.Length ).Replace('\r','.').Replace('\n','.');

            // We want this to look like a hex editor so we want the hex on the left and the ascii to the right   
            return $"{hexDisplayString}   {asciiString}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
