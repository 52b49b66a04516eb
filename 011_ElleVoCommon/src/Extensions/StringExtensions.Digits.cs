using System.Linq;

namespace ElleVo.Common.Extensions
{
    public static partial class StringExtensions
    {
        /// <summary>
        /// The decimal digits of the text, in order, e.g. "B6" gives "6".
        /// </summary>
        public static string GetDigits(this string text)
        {
            return new string(text.Where(char.IsDigit).ToArray());
        }
    }
}
