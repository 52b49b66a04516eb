/*
 * Writes a text file in schema format through one StreamWriter. Header lines pass unchanged
 * through HeaderWriter, and each data row is formatted by the delimited or fixed-width line writer
 * chosen from the schema. No order between headers and rows is enforced, and IncludeHeaderOnOutput
 * is not read here. The public constructors create the writer and close it, which flushes it, on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Common.TextFile {
    public class TextFileWriter : ITextFileWriter, IDisposable {
        private readonly TextFileSchema schema;
        private readonly StreamWriter streamWriter;
        private readonly bool closeWriter;
        private readonly ILineFieldWriter lineFieldWriter;
        
        private TextFileWriter(TextFileSchema schema, StreamWriter streamWriter, bool closeWriter = true) {
            this.schema = schema ?? throw new ArgumentException();
            this.streamWriter = streamWriter ?? throw new ArgumentException();
            this.closeWriter = closeWriter;

            if (schema.FieldDelimiterType == FieldDelimiterType.Delimited) {
                lineFieldWriter = new DelimitedLineWriter(schema);
            } else {
                lineFieldWriter = new FixedWidthLineWriter(schema);
            }
        }

        public TextFileWriter(TextFileSchema schema, string path) : this(schema, new StreamWriter(path), true) { }

        public TextFileWriter(TextFileSchema schema, Stream stream) : this(schema, new StreamWriter(stream), true) { }

        public void WriteHeader(IEnumerable<string> items) {
            // HeaderWriter gets false, so leaving the using block keeps the shared writer open for
            // the data rows.
            using (var headerWriter = new HeaderWriter(streamWriter, false)) {
                foreach (var item in items) {
                    headerWriter.WriteLine(item);
                }
            }
        }

        public async Task WriteHeaderAsync(IEnumerable<string> items) {
            using (var headerWriter = new HeaderWriter(streamWriter, false)) {
                foreach (var item in items) {
                    await headerWriter.WriteLineAsync(item);
                }
            }
        }

        public void WriteDataRow(IList<string> items) {
            // A null or empty row becomes an empty line.
            streamWriter.WriteLine(lineFieldWriter.FormatLine(items));
        }

        public Task WriteDataRowAsync(IList<string> items) {
            // Formatting runs before the write starts, so a formatting error is thrown by this
            // call rather than by the returned task.
            return streamWriter.WriteLineAsync(lineFieldWriter.FormatLine(items));
        }

        public void Dispose() {
            if (closeWriter) {
                streamWriter.Close();
            }
        }
    }
}
