/*
 * Extension methods that read an I1 sentence field by its I1Fields value, cast to the array index.
 * Doubles go through CommonHelpers, so blank fields give NaN, while GetInt and GetString index the
 * array directly.
 */
using System.Globalization;
using System.Linq;
using ElleVo.IO.NortekNmea.ViewModels;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    static class I1Helpers
    {

        public static int GetInt(this string[] split, I1Fields field)
        {
            var retVal = int.Parse(split[(int)field], NumberStyles.Any, CultureInfo.InvariantCulture);
            return retVal;
        }

        public static double GetDouble(this string[] split, I1Fields field)
        {
            return split.GetDouble((int)field);
        }

        public static Length GetDistance(this string[] split, I1Fields field)
        {
            return Length.FromMetres(split.GetDouble(field));
        }

        public static string GetString(this string[] split, I1Fields field)
        {
            // Returns the raw field text as it is, untrimmed.
            return split[(int)field];
        }
    }
}
