/*
 * Renders a row as fixed-width columns after an optional data row prefix, padding each value to
 * its FixedField width according to its alignment. Only fixed-width schemas are accepted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.TextFile {
    public class FixedWidthLineWriter : ILineFieldWriter {
        private readonly TextFileSchema schema;

        public FixedWidthLineWriter(TextFileSchema schema) {
            this.schema = schema ?? throw new ArgumentException();
            if (schema.FieldDelimiterType != FieldDelimiterType.FixedWidth) {
                throw new ArgumentException("Schema needs to be fixed width");
            }
        }

        public string FormatLine(IList<string> items) {
            if (items == null || items.Count == 0) {
                return string.Empty;
            }
            // More items than fields throws. Fewer items is allowed: the loop stops after the last
            // item, so trailing columns are left out entirely rather than padded.
            if (items.Count > schema.FixedFields.Count) {
                throw new ArgumentException("Items greater than schema");
            }

            var sb = new StringBuilder();
            if (schema.DataRowOption == DataRowOption.HasPrefix) {
                sb.Append(schema.DataRowPrefix);
            }
            for (int i = 0; i < schema.FixedFields.Count; i++) {
                FixedField field = schema.FixedFields[i];
                if (i >= items.Count) break;
                // Left alignment pads on the right and Right pads on the left, so "abc" in width 6
                // becomes "abc   " or "   abc". A longer value is not cut, which shifts later
                // columns. Justify reaches the default case and throws.
                switch (field.Alignment) {
                    case System.Windows.TextAlignment.Left:
                        sb.Append(items[i].PadRight(field.Width));
                        break;
                    case System.Windows.TextAlignment.Right:
                        sb.Append(items[i].PadLeft(field.Width));
                        break;
                    case System.Windows.TextAlignment.Center:
                        sb.Append(items[i].PadCenter(field.Width));
                        break;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            return sb.ToString();
        }
    }
}
