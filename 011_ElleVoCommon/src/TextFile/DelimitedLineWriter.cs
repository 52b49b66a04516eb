/*
 * Joins a row's fields with the schema's delimiter character and puts DataRowPrefix in front when
 * DataRowOption is HasPrefix. Only delimited schemas are accepted.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ElleVo.Common.TextFile {
    public class DelimitedLineWriter : ILineFieldWriter {
        private readonly TextFileSchema schema;

        public DelimitedLineWriter(TextFileSchema schema) {
            this.schema = schema ?? throw new ArgumentException();
            if (schema.FieldDelimiterType != FieldDelimiterType.Delimited) {
                throw new ArgumentException("Schema needs to be delimited");
            }
        }

        public string FormatLine(IList<string> items) {
            // A null or empty list yields an empty string with no prefix, so the caller writes a
            // blank line.
            if (items == null || items.Count == 0) {
                return string.Empty;
            }

            var sb = new StringBuilder();
            if (schema.DataRowOption == DataRowOption.HasPrefix) {
                sb.Append(schema.DataRowPrefix);
            }
            // For example, prefix '$' with a comma delimiter turns ["a","b"] into "$a,b".
            sb.Append(string.Join(schema.GetDelimiter().ToString(), items));
            return sb.ToString();
        }
    }
}
