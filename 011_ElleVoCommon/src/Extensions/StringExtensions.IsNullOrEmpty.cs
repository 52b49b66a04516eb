namespace ElleVo.Common.Extensions
{
    public static partial class StringExtensions
    {
        /// <summary>
        /// string.IsNullOrEmpty as an extension: true for null and for "".
        /// </summary>
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
