using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ElleVo.Common.Extensions;

public static partial class StringExtensions
{
    private static readonly Regex FirstNumber = new Regex(@"[-+]?(\d+(\.\d*)?|\.\d+)([eE][-+]?\d+)?", RegexOptions.Compiled);
    private static readonly Regex TrailingNumber = new Regex(@"(\d+)$", RegexOptions.Compiled);
    private static readonly Regex CamelCaseBoundary = new Regex(@"(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", RegexOptions.Compiled);

    /// <summary>
    /// The text cut to at most maxLength characters; with addEllipsis a cut text ends in "..."
    /// (within maxLength). Null stays null.
    /// </summary>
    public static string Truncate(this string text, int maxLength, bool addEllipsis = false)
    {
        if (text == null || maxLength < 0 || text.Length <= maxLength)
            return text;

        if (addEllipsis && maxLength > 3)
            return text.Substring(0, maxLength - 3) + "...";

        return text.Substring(0, maxLength);
    }

    /// <summary>
    /// The text cut to at most maxLength characters, for fields with a fixed size; null gives
    /// an empty text.
    /// </summary>
    public static string EnforceMaxLength(this string text, int maxLength)
    {
        if (text == null)
            return string.Empty;

        return text.Length <= maxLength ? text : text.Substring(0, maxLength);
    }

    /// <summary>
    /// The name of the next item in a series: the number at the end goes up by one, keeping its
    /// leading zeros ("Target 9" gives "Target 10", "Line007" gives "Line008"); a text that does not
    /// end in a number gets " 2" ("Target" gives "Target 2"); an empty text gives "1".
    /// </summary>
    public static string IncrementAlphanumeric(this string text)
    {
        if (string.IsNullOrEmpty(text))
            return "1";

        var match = TrailingNumber.Match(text);
        if (!match.Success)
            return text + " 2";

        var digits = match.Groups[1].Value;
        var next = (System.Numerics.BigInteger.Parse(digits, CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
        return text.Substring(0, match.Index) + next.PadLeft(digits.Length, '0');
    }

    /// <summary>
    /// The first number in the text, e.g. 12.5 from "12.5m" or "depth: 12.5 m"; NaN when there
    /// is none.
    /// </summary>
    public static double ExtractNumber(this string text)
    {
        if (string.IsNullOrEmpty(text))
            return double.NaN;

        var match = FirstNumber.Match(text);
        return match.Success && double.TryParse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
            ? value
            : double.NaN;
    }

    /// <summary>
    /// The Levenshtein (edit) distance: the fewest single character insertions, deletions and
    /// substitutions that turn one text into the other ("kitten", "sitting" gives 3). Null counts as
    /// empty; case matters.
    /// </summary>
    public static int LevenshteinDistance(this string text, string other)
    {
        text ??= string.Empty;
        other ??= string.Empty;
        if (text.Length == 0)
            return other.Length;
        if (other.Length == 0)
            return text.Length;

        var previous = new int[other.Length + 1];
        var current = new int[other.Length + 1];
        for (var j = 0; j <= other.Length; j++)
            previous[j] = j;

        for (var i = 1; i <= text.Length; i++)
        {
            current[0] = i;
            for (var j = 1; j <= other.Length; j++)
            {
                var cost = text[i - 1] == other[j - 1] ? 0 : 1;
                current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
            }

            var swap = previous;
            previous = current;
            current = swap;
        }

        return previous[other.Length];
    }

    /// <summary>
    /// A byte count in the largest binary unit that keeps it at 1 or more, with one decimal:
    /// 512 gives "512 B", 1536 gives "1.5 KB", 5 * 1024 * 1024 gives "5.0 MB".
    /// </summary>
    public static string BytesToString(this long byteCount)
    {
        string[] units = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
        if (byteCount == 0)
            return "0 B";

        var magnitude = Math.Abs((double)byteCount);
        var place = Math.Min(units.Length - 1, (int)Math.Floor(Math.Log(magnitude, 1024)));
        if (place == 0)
            return byteCount.ToString(CultureInfo.InvariantCulture) + " B";

        var scaled = Math.Sign(byteCount) * magnitude / Math.Pow(1024, place);
        return scaled.ToString("0.0", CultureInfo.InvariantCulture) + " " + units[place];
    }

    /// <summary>
    /// The text with only its letters and digits kept; null gives an empty text.
    /// </summary>
    public static string RemoveNonAlphaNumericCharacters(this string text)
    {
        return text == null ? string.Empty : new string(text.Where(char.IsLetterOrDigit).ToArray());
    }

    /// <summary>
    /// A CamelCase name split into words: "DepthObservation" gives "Depth Observation",
    /// "USBLPosition" gives "USBL Position".
    /// </summary>
    public static string SplitCamelCase(this string text)
    {
        return string.IsNullOrEmpty(text) ? text : CamelCaseBoundary.Replace(text, " ");
    }

    /// <summary>
    /// Every occurrence of oldValue, in any case, replaced by newValue.
    /// </summary>
    public static string ReplaceInsensitive(this string text, string oldValue, string newValue)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue))
            return text;

        return Regex.Replace(text, Regex.Escape(oldValue), (newValue ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// The text with its carriage returns and line feeds taken out.
    /// </summary>
    public static string RemoveNewLine(this string text)
    {
        return text?.Replace("\r", string.Empty).Replace("\n", string.Empty);
    }

    /// <summary>
    /// The text as ASCII bytes (characters outside ASCII become '?'); null gives no bytes.
    /// </summary>
    public static byte[] ToAsciiBytes(this string text)
    {
        return text == null ? new byte[0] : Encoding.ASCII.GetBytes(text);
    }

    /// <summary>
    /// Numbers written in invariant culture and separated by the separator (e.g. a dash array
    /// "4 2"), as doubles; null when the text is empty or any part is not a number.
    /// </summary>
    public static double[] DoubleArrayFromCsvString(this string text, char separator = ',')
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;

        var parts = text.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        var values = new double[parts.Length];
        for (var i = 0; i < parts.Length; i++)
        {
            if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                return null;
        }

        return values;
    }

    /// <summary>
    /// The enum value named by the text, in any case. Throws an ArgumentException for a name that
    /// the enum does not have.
    /// </summary>
    public static T ToEnum<T>(this string text) where T : struct
    {
        return (T)Enum.Parse(typeof(T), text.Trim(), true);
    }

    /// <summary>
    /// "true"/"false" in any case, "1"/"0", "yes"/"no" and "on"/"off" as a bool; anything else
    /// is false.
    /// </summary>
    public static bool AsBool(this string text)
    {
        switch (text?.Trim().ToLowerInvariant())
        {
            case "true":
            case "1":
            case "yes":
            case "on":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The numbers of a range list such as "1-3, 7, 10-12" (1, 2, 3, 7, 10, 11, 12), in the
    /// order written; parts that are not a number or a range are skipped, and a reversed range
    /// ("5-3") counts down. Null or empty text gives none.
    /// </summary>
    public static IEnumerable<int> ParseRangeString(this string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            yield break;

        foreach (var part in text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var item = part.Trim();
            var dash = item.IndexOf('-', 1 < item.Length ? 1 : 0);
            if (dash > 0)
            {
                if (int.TryParse(item.Substring(0, dash).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var from) &&
                    int.TryParse(item.Substring(dash + 1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var to))
                {
                    var step = from <= to ? 1 : -1;
                    for (var value = from; value != to + step; value += step)
                        yield return value;
                }
            }
            else if (int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out var single))
            {
                yield return single;
            }
        }
    }
}
