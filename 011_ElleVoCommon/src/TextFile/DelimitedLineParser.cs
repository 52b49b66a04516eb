/*
 * Splits one text line into fields on the schema's single delimiter character. Only schemas whose
 * FieldDelimiterType is Delimited are accepted; the constructor rejects any other.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.Common.TextFile {
    public class DelimitedLineParser : ILineFieldParser {
        private readonly TextFileSchema schema;

        public DelimitedLineParser(TextFileSchema schema) {
            this.schema = schema ?? throw new ArgumentException();
            if (schema.FieldDelimiterType != FieldDelimiterType.Delimited) {
                throw new ArgumentException("Schema needs to be delimited");
            }
        }

        public IList<string> ParseLine(string line) {
            if (line == null) {
                return new string[] {}; // if no line, report no data
            }

            // With RemoveEmptyEntries, "a,,b" gives ["a","b"]; without it, "a,,b" gives
            // ["a","","b"]. Quoted fields get no special treatment.
            return line.Split(new[] { schema.GetDelimiter() }, schema.RemoveEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
        }
    }
}
