using System.Globalization;
using System.Linq;

namespace ElleVo.Common.Extensions
{
    public static partial class StringExtensions
    {
        /// <summary>
        /// The value that the text names (an enum name or number, or any simple value), or null when
        /// the text is null, empty or does not convert.
        /// </summary>
        public static T? ToNullable<T>(this string text) where T : struct
        {
            return TextValueConverter.TryConvert(text, out T value) ? value : null;
        }

        /// <summary>
        /// The text without any of the given characters.
        /// </summary>
        public static string RemoveCharacters(this string text, params char[] characters)
        {
            if (string.IsNullOrEmpty(text) || characters == null || characters.Length == 0)
            {
                return text;
            }

            return new string(text.Where(c => !characters.Contains(c)).ToArray());
        }

        /// <summary>
        /// Centres the text in a field of totalWidth characters, padding with spaces on both sides;
        /// an odd padding puts the extra space on the right. Text as wide as the field or wider is
        /// returned unchanged.
        /// </summary>
        public static string PadCenter(this string text, int totalWidth)
        {
            text = text ?? string.Empty;
            var padding = totalWidth - text.Length;
            if (padding <= 0)
            {
                return text;
            }

            return text.PadLeft(text.Length + padding / 2).PadRight(totalWidth);
        }

        /// <summary>
        /// Extension form of string.IsNullOrWhiteSpace.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        /// <summary>
        /// The text without any white-space characters (spaces, tabs, line breaks).
        /// </summary>
        public static string RemoveWhitespace(this string text)
        {
            return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Reads comma-separated integers, as ToCsvString writes them (invariant culture, blanks
        /// around each value allowed). Null or blank text gives an empty array; a value that is
        /// not an integer throws FormatException.
        /// </summary>
        public static int[] ToIntArrayFromCsvString(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new int[0];
            }

            return text.Split(',')
                .Select(value => int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture))
                .ToArray();
        }
    }
}
