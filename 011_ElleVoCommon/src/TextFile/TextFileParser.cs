/*
 * Reads a text file in two phases over one StreamReader: header lines first through HeaderReader,
 * then data rows, each parsed into a field list by the line parser picked from the schema. The
 * headerRead flag enforces this order, and because the reader is shared, headers must be
 * enumerated to the end before rows are requested. The public constructors create the reader
 * themselves and close it on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Common.TextFile {
    public class TextFileParser : ITextFileParser, IDisposable {
        private readonly TextFileSchema schema;
        private readonly StreamReader streamReader;
        private readonly bool closeReader;
        private readonly ILineFieldParser lineFieldParser;

        /// <summary>
        /// Set only after a header enumeration runs to completion. Breaking out early leaves it
        /// false, and ReadDataRows then throws. Once it is set, later header calls yield nothing.
        /// </summary>
        private bool headerRead;

        private TextFileParser(TextFileSchema schema, StreamReader streamReader, bool closeReader = true) {
            this.schema = schema ?? throw new ArgumentException();
            this.streamReader = streamReader ?? throw new ArgumentException();
            this.closeReader = closeReader;

            if (schema.FieldDelimiterType == FieldDelimiterType.Delimited) {
                lineFieldParser = new DelimitedLineParser(schema);
            } else {
                lineFieldParser = new FixedWidthLineParser(schema);
            }
        }
        
        public TextFileParser(TextFileSchema schema, string path) : this(schema, new StreamReader(path), true) { }

        public TextFileParser(TextFileSchema schema, Stream stream) : this(schema, new StreamReader(stream), true) { }

        public IEnumerable<string> ReadHeaders() {
            if (headerRead) yield break;
            using (HeaderReader headerReader = new HeaderReader(schema, streamReader, false)) {
                foreach (var header in headerReader.ReadHeaders()) {
                    yield return header;
                }
            }
            headerRead = true;
        }
        
        public IEnumerable<Task<string>> ReadHeadersAsync() {
            if (headerRead) yield break;
            using (HeaderReader headerReader = new HeaderReader(schema, streamReader, false)) {
                foreach (var header in headerReader.ReadHeadersAsync()) {
                    yield return header;
                }
            }
            headerRead = true;
        }

        public IEnumerable<IList<string>> ReadDataRows() {
            // Because this is an iterator, the exception surfaces on the first MoveNext, not when
            // the method is called.
            if (!headerRead) {
                throw new InvalidOperationException("Must read header first");
            }
            while (streamReader.Peek() >= 0) {
                // With HasPrefix, only lines whose first character equals DataRowPrefix are
                // parsed, and the whole line, prefix included, goes to the line parser. Other
                // lines, blank ones included, are read and dropped.
                if (schema.DataRowOption == DataRowOption.HasPrefix) {
                    char pk = (char) streamReader.Peek();
                    if (schema.DataRowPrefix == pk) {
                        yield return lineFieldParser.ParseLine(streamReader.ReadLine());
                    } else {
                        streamReader.ReadLine(); // skip the line, discard
                    }
                } else {
                    yield return lineFieldParser.ParseLine(streamReader.ReadLine());
                }
            }
        }

        public IEnumerable<Task<IList<string>>> ReadDataRowsAsync() {
            if (!headerRead) {
                throw new InvalidOperationException("Must read header first");
            }
            while (streamReader.Peek() >= 0) {
                if (schema.DataRowOption == DataRowOption.HasPrefix) {
                    char pk = (char)streamReader.Peek();
                    if (schema.DataRowPrefix == pk) {
                        // The prefix check and the skipped lines stay synchronous. Each returned
                        // task should complete before the enumeration advances, because the next
                        // Peek uses the same reader.
                        yield return streamReader.ReadLineAsync()
                            .ContinueWith(t => lineFieldParser.ParseLine(t.Result));
                    } else {
                        streamReader.ReadLine(); // skip the line, discard
                    }
                } else {
                    yield return streamReader.ReadLineAsync()
                        .ContinueWith(t => lineFieldParser.ParseLine(t.Result));
                }
            }
        }

        public long StreamLength => streamReader.BaseStream.Length;
        /// <summary>
        /// The underlying stream's position runs ahead of the lines returned by whatever
        /// StreamReader has buffered, so it suits progress estimates rather than exact offsets.
        /// </summary>
        public long StreamPosition => streamReader.BaseStream.Position;

        public void Dispose() {
            if (closeReader) {
                streamReader.Close();
            }
        }
    }
}
