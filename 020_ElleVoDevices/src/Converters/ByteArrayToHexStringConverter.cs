/*
 * Formats a byte array for display as its hex bytes separated by spaces, then three spaces, then
 * the same bytes decoded as UTF-8 text; null gives null, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace ElleVo.Devices.Converters
{
    [ValueConversion(typeof(byte[]), typeof(string))]
    public class ByteArrayToHexStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value is byte[] == false)
                throw new ArgumentException("'value' must be a byte array.");

            byte[] bytes = (byte[])value;

            // BitConverter.ToString yields "0D-0A-41", so bytes {0x0D, 0x0A, 0x41} give "0D 0A
            // 41", and the full result is "0D 0A 41   ..A".
            string hexString = BitConverter.ToString(bytes).Replace('-', ' ');

            // Carriage returns and line feeds become dots so the text part stays on one line
            // beside the hex.
            var asciiString = Encoding.UTF8.GetString(bytes, 0, bytes.Length)
                                  .Replace('\r', '.')
                                  .Replace('\n', '.');

            return String.Format("{0}   {1}", hexString, asciiString);

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }

}
