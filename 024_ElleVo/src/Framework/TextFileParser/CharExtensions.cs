namespace ElleVo.Framework.TextFileParser
{
    /// <summary>
    /// Shows a schema's single-character settings (delimiter, prefixes) in a text box and reads them
    /// back; the NUL character stands for "none".
    /// </summary>
    public static class CharExtensions
    {
        /// <summary>
        /// The character as text, or an empty string for NUL.
        /// </summary>
        public static string ToStringEx(this char value)
        {
            return value == '\0' ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The first character of the text, or NUL when the text is null or empty.
        /// </summary>
        public static char ToChar(this string value)
        {
            return string.IsNullOrEmpty(value) ? '\0' : value[0];
        }
    }
}
