namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// CSV fields of the route formatters.
    /// </summary>
    internal static class CsvText
    {
        /// <summary>
        /// A text field, quoted (with quotes doubled) when it holds a comma, a quote or a line break.
        /// </summary>
        public static string Field(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0
                ? "\"" + text.Replace("\"", "\"\"") + "\""
                : text;
        }
    }
}
