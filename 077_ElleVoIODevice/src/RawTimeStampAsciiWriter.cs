using ElleVo.Common.Time;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace ElleVo.IODevice
{
    /// <summary>
    /// The RawTimeStampAsciiWriter writes timestamped raw data as text to a file for later playback.
    /// </summary>
    public class RawTimeStampAsciiWriter : IRawFileWriter
    {
        /// <summary>
        /// Gets the writer used to output raw data.
        /// </summary>
        readonly StreamWriter writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RawTimeStampAsciiWriter" /> class.
        /// </summary>
        /// <param name="fileStream">The file stream used to save the generated file.</param>
        /// <exception cref="ArgumentNullException">fileStream;A <see cref="FileStream"/> instance
        /// is required to store the raw input data.</exception>
        public RawTimeStampAsciiWriter(FileStream fileStream)
        {
            // The StreamWriter encodes as UTF-8, while data is decoded with Encoding.Default, the
            // system ANSI code page on .NET Framework. Non-ASCII bytes can therefore change on the
            // way to the file. Dispose closes the stream.
            writer = new StreamWriter(fileStream);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RawTimeStampAsciiWriter" /> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public RawTimeStampAsciiWriter(string fileName) :
            this(File.Open(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.Read))
        {
        }

        /// <summary>Adds the input data.</summary>
        /// <param name="sourceId">The identifier of source of the raw data.</param>
        /// <param name="sysTimestamp">The timestamp for the data captured in synchronized system ticks.</param>
        /// <param name="data">The raw data to save in the file.</param>
        public void AddInputData(Guid sourceId, TimeSpan sysTimestamp, byte[] data)
        {
            if (null != data)
            {
                // Writes "timestamp,text", plus a line terminator when the text does not already
                // end with one, so records stay separate. Null data is skipped without error.
                string s = string.Format("{0},{1}", sysTimestamp.ToISO8601DateTimeString(), Encoding.Default.GetString(data));
                writer.Write(s);
                if (!s.EndsWith("\n", StringComparison.Ordinal))
                    writer.WriteLine();
                // Flushing per record keeps the file current while recording goes on.
                writer.Flush();
            }
        }

        /// <summary>Adds the output data.</summary>
        /// <param name="sourceId">The identifier of source of the raw data.</param>
        /// <param name="sysTimestamp">The timestamp for the data captured in synchronized system ticks.</param>
        /// <param name="data">The raw data to save in the file.</param>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        public void AddOutputData(Guid sourceId, TimeSpan sysTimestamp, byte[] data, int index, int count)
        {
            if (null != data)
            {
                // Only data[index..index+count) is converted; a range outside data throws from
                // GetString.
                string s = string.Format("{0},{1}", sysTimestamp.ToISO8601DateTimeString(),
                                         Encoding.Default.GetString(data, index, count));
                writer.Write(s);
                if (!s.EndsWith("\n", StringComparison.Ordinal))
                    writer.WriteLine();
                writer.Flush();
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        protected virtual void OnDispose()
        {
            writer.Dispose();
        }

        #endregion
    }
}
