/*
 * Writes header lines verbatim to a shared StreamWriter, one value per line, with no schema
 * formatting. Dispose closes the writer only when closeWriter is true, which lets TextFileWriter
 * wrap its own writer in a using block without closing it.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Common.TextFile {
    internal class HeaderWriter : IDisposable {
        private readonly StreamWriter streamWriter;
        private readonly bool closeWriter;

        public HeaderWriter(StreamWriter streamWriter, bool closeWriter = false) {
            this.streamWriter = streamWriter ?? throw new ArgumentException();
            this.closeWriter = closeWriter;
        }

        public void WriteLine(string value) {
            streamWriter.WriteLine(value);
        }

        public Task WriteLineAsync(string value) {
            return streamWriter.WriteLineAsync(value);
        }

        public void Dispose() {
            if (closeWriter) {
                streamWriter.Close();
            }
        }
    }
}
