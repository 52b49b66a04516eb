/*
 * Cuts a line into fields by consecutive widths taken from the schema's FixedFields. Only
 * fixed-width schemas are accepted.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Common.TextFile {
    public class FixedWidthLineParser : ILineFieldParser {
        private readonly TextFileSchema schema;

        public FixedWidthLineParser(TextFileSchema schema) {
            this.schema = schema ?? throw new ArgumentException();
            if (schema.FieldDelimiterType != FieldDelimiterType.FixedWidth) {
                throw new ArgumentException("Schema needs to be fixed width");
            }
        }

        public IList<string> ParseLine(string line) {
            if (line == null) {
                return new string[] {}; // if no line, report no data
            }
            
            var dataItems = new List<string>(schema.FixedFields.Count);
            int ix = 0;
            foreach (var field in schema.FixedFields) {
                // Values are not trimmed, so padding stays in them. The line must be at least as
                // long as the summed widths or Substring throws, and characters past the last
                // field are ignored: widths 3 and 2 on "ab cde" give "ab " and "cd".
                string value = line.Substring(ix, field.Width);
                dataItems.Add(value);
                ix += field.Width;
            }
            
            return dataItems;
        }
    }
}
