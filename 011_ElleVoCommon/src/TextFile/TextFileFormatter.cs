/*
 * Extension method that renders one row as a single string from a schema, with no stream involved.
 * Delimited rows are joined with a delimiter string, and fixed-width rows are padded per
 * FixedField. Unlike the line writers, it never adds a data row prefix, and for fixed width it
 * fills missing values with blanks instead of stopping early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.TextFile {
    public static class TextFileFormatter {
        public static string FormatString(this TextFileSchema schema, IEnumerable<string> content) {
            switch (schema.FieldDelimiterType) {
                case FieldDelimiterType.Delimited:
                    // The delimiter is built as a string here, so FieldDelimiter.None joins fields
                    // with nothing: ["a","b"] gives "ab".
                    return FormatStringDelimited(content, GetDelimiterString(schema.FieldDelimiter, schema.FieldDelimiterOther.ToString()));
                case FieldDelimiterType.FixedWidth:
                    return FormatStringFixedWidth(content.ToList(), schema.FixedFields);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static string GetDelimiterString(FieldDelimiter delimiter, string customDelimiter) {
            switch (delimiter) {
                case FieldDelimiter.None:
                    return string.Empty;
                case FieldDelimiter.Comma:
                    return ",";
                case FieldDelimiter.Tab:
                    return "\t";
                case FieldDelimiter.Space:
                    return " ";
                case FieldDelimiter.Semicolon:
                    return ";";
                case FieldDelimiter.Other:
                    return customDelimiter;
                default:
                    throw new ArgumentOutOfRangeException(nameof(delimiter), delimiter, null);
            }
        }
        private static string FormatStringDelimited(IEnumerable<string> content, string delimiter) {
            var str = string.Join(delimiter, content);
            return str;
        }

        private static string FormatStringFixedWidth(List<string> content, IList<FixedField> fixedFields) {
            var sb = new StringBuilder();
            var fieldIx = 0;
            foreach (var field in fixedFields) {
                // Fields past the end of content are written as blanks: widths 3 and 2 with ["x"],
                // both right aligned, give "  x" followed by two spaces. Content beyond the field
                // count is ignored, and over-long values are not cut.
                var val = fieldIx < content.Count ? content[fieldIx] : string.Empty;
                switch (field.Alignment) {
                    case System.Windows.TextAlignment.Left:
                        sb.Append(val.PadRight(field.Width));
                        break;
                    case System.Windows.TextAlignment.Right:
                        sb.Append(val.PadLeft(field.Width));
                        break;
                    case System.Windows.TextAlignment.Center:
                        sb.Append(val.PadCenter(field.Width));
                        break;
                    default: throw new ArgumentOutOfRangeException();
                }
                fieldIx++;
            }
            return sb.ToString();
        }
    }
}
