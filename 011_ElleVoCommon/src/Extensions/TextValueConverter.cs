/*
 * Converts text into a value of a requested type, and returns false rather than throwing when the
 * text does not fit. The generic TryConvert, which StringExtensions.ToNullable calls, passes the
 * work to the Type-based overload. That overload unwraps Nullable and hands text through untrimmed
 * for string and object. Otherwise it trims the text and tries one parser per type in a fixed
 * order: enums, bool, floating types, dates, TimeSpan, Guid, IConvertible, and finally a
 * TypeDescriptor converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace ElleVo.Common.Extensions
{
    /// <summary>
    /// Turns the text of an XML attribute or element back into a value. It reads what XAttribute and
    /// XElement write (XmlConvert formats: invariant numbers, "INF", "true", ISO dates, "PT1S") and
    /// also the plain ToString() forms (enum names, "True").
    /// </summary>
    internal static class TextValueConverter
    {
        public static bool TryConvert<T>(string text, out T value)
        {
            if (TryConvert(text, typeof(T), out var result))
            {
                value = (T)result;
                return true;
            }

            value = default;
            return false;
        }

        public static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            if (text == null)
            {
                return false;
            }

            // Unwrapping lets a Nullable target parse as its underlying type, so typeof(double?)
            // is handled by the double branch.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                // Strings and object keep the text as given, even blank; the empty check below
                // applies only to the other types.
                if (target == typeof(string) || target == typeof(object))
                {
                    value = text;
                    return true;
                }

                var trimmed = text.Trim();
                if (trimmed.Length == 0)
                {
                    return false;
                }

                if (target.IsEnum)
                {
                    // Case is ignored, and numeric text such as "3" is also accepted by
                    // Enum.Parse.
                    value = Enum.Parse(target, trimmed, true);
                    return true;
                }

                if (target == typeof(bool))
                {
                    // bool.TryParse takes "True" or "false"; XmlConvert adds "1" and "0"; any
                    // other text throws FormatException and yields false.
                    value = bool.TryParse(trimmed, out var b) ? b : XmlConvert.ToBoolean(trimmed);
                    return true;
                }

                if (target == typeof(double))
                {
                    value = XmlConvert.ToDouble(trimmed);
                    return true;
                }

                if (target == typeof(float))
                {
                    value = XmlConvert.ToSingle(trimmed);
                    return true;
                }

                if (target == typeof(decimal))
                {
                    value = XmlConvert.ToDecimal(trimmed);
                    return true;
                }

                if (target == typeof(DateTime))
                {
                    // RoundtripKind keeps the Kind that a trailing "Z" or an offset implies.
                    value = DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d)
                        ? d
                        : XmlConvert.ToDateTime(trimmed, XmlDateTimeSerializationMode.RoundtripKind);
                    return true;
                }

                if (target == typeof(DateTimeOffset))
                {
                    value = XmlConvert.ToDateTimeOffset(trimmed);
                    return true;
                }

                if (target == typeof(TimeSpan))
                {
                    // TimeSpan.TryParse reads "01:00:00"; the fallback reads XML durations such as
                    // "PT1S", one second.
                    value = TimeSpan.TryParse(trimmed, CultureInfo.InvariantCulture, out var t)
                        ? t
                        : XmlConvert.ToTimeSpan(trimmed);
                    return true;
                }

                if (target == typeof(Guid))
                {
                    value = Guid.Parse(trimmed);
                    return true;
                }

                // Other primitives such as int are converted in invariant culture; "1.5" for int
                // throws FormatException, so the result is false.
                if (typeof(IConvertible).IsAssignableFrom(target))
                {
                    value = Convert.ChangeType(trimmed, target, CultureInfo.InvariantCulture);
                    return true;
                }

                // Last resort: a converter that accepts strings; a type without one falls through
                // to false.
                var converter = TypeDescriptor.GetConverter(target);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    value = converter.ConvertFromInvariantString(trimmed);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is InvalidCastException || ex is NotSupportedException)
            {
            }

            // Reached when no branch handles the type or a parser threw one of the caught
            // exceptions; other exception types propagate.
            value = null;
            return false;
        }
    }
}
