/*
 * Reads the header lines at the current position of a shared StreamReader, deciding how many from
 * the schema's HeaderRowOption, and leaves the reader at the first data line. Both read methods
 * are lazy iterators, so nothing is read, and an unknown option does not throw, until the first
 * MoveNext. Dispose closes the reader only when closeReader is true; TextFileParser passes false
 * so its reader stays usable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Common.TextFile {
    internal class HeaderReader : IDisposable {
        private readonly TextFileSchema schema;
        private readonly StreamReader streamReader;
        private readonly bool closeReader;

        public HeaderReader(TextFileSchema schema, StreamReader streamReader, bool closeReader = false) {
            this.schema = schema ?? throw new ArgumentException();
            this.streamReader = streamReader ?? throw new ArgumentException();
            this.closeReader = closeReader;
        }

        public IEnumerable<string> ReadHeaders() {   
            switch (schema.HeaderRowOption) {
                case HeaderRowOption.FixedNumberOfRows:
                    var readHeaderCount = 0;
                    // Stops after FixedNumberOfHeaderRows lines or at end of stream, whichever
                    // comes first; Peek returns -1 at the end.
                    while ((readHeaderCount < schema.FixedNumberOfHeaderRows) && (streamReader.Peek() >= 0)) {
                        yield return streamReader.ReadLine();
                        readHeaderCount++;
                    }
                    break;
                case HeaderRowOption.RowsAboveFirstBlankLine:
                    while (streamReader.Peek() >= 0) {
                        var line = streamReader.ReadLine();
                        // The blank line that ends the header is yielded too, so it is consumed
                        // and data reading begins on the line after it.
                        if (line == string.Empty) {
                            yield return line; // yield this last line and break
                            break;
                        }
                        yield return line; // yield success and keep going
                    }
                    break;
                case HeaderRowOption.HeaderPrefix:
                    while (streamReader.Peek() >= 0) {
                        // Only the next character is examined, without consuming it. The first
                        // line that does not start with HeaderRowPrefix, including an empty line,
                        // ends the header and is left unread for the data rows.
                        var pk = (char)streamReader.Peek();
                        if (schema.HeaderRowPrefix != pk) break;
                        yield return streamReader.ReadLine(); // if prefix is found, return and then loop again
                    }
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public IEnumerable<Task<string>> ReadHeadersAsync() {
            switch (schema.HeaderRowOption) {
                case HeaderRowOption.FixedNumberOfRows:
                    var readHeaderCount = 0;
                    while ((readHeaderCount < schema.FixedNumberOfHeaderRows) && (streamReader.Peek() >= 0)) {
                        yield return streamReader.ReadLineAsync();
                        readHeaderCount++;
                    }
                    break;
                case HeaderRowOption.RowsAboveFirstBlankLine:
                    while (streamReader.Peek() >= 0) {
                        var line = streamReader.ReadLineAsync();
                        // This mode blocks on Result because the loop must know whether the line
                        // is blank before it can decide to stop.
                        if (line.Result == string.Empty) {
                            yield return line; // yield this last line and break
                            break;
                        }
                        yield return line; // yield success and keep going
                    }
                    break;
                case HeaderRowOption.HeaderPrefix:
                    while (streamReader.Peek() >= 0) {
                        var pk = (char)streamReader.Peek();
                        if (schema.HeaderRowPrefix != pk) break;
                        yield return streamReader.ReadLineAsync(); // if prefix is found, return and then loop again
                    }
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
        public void Dispose() {
            if (closeReader) {
                streamReader.Close();
            }
        }
    }
}
