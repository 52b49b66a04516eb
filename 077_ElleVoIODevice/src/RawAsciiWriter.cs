using System;
using System.IO;
using System.Text;

namespace ElleVo.IODevice
{
    /// <summary>
    /// The RawAsciiWriter writes raw data as text to a file for later playback.
    /// </summary>
    public class RawAsciiWriter : IRawFileWriter
    {
        /// <summary>
        /// Gets the writer used to output raw data.
        /// </summary>
        readonly StreamWriter writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RawAsciiWriter" /> class.
        /// </summary>
        /// <param name="fileStream">The file stream used to save the generated file.</param>
        /// <exception cref="ArgumentNullException">fileStream;A <see cref="FileStream"/> instance
        /// is required to store the raw input data.</exception>
        public RawAsciiWriter(FileStream fileStream)
        {
            // The text conversion is the same as in RawTimeStampAsciiWriter: Encoding.Default for
            // decoding, UTF-8 for writing. Non-ASCII bytes can change. Dispose closes the stream.
            writer = new StreamWriter(fileStream);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RawAsciiWriter" /> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public RawAsciiWriter(string fileName) :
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
                // No timestamp or separator is added, so consecutive records run together as the
                // device sent them. Null data is skipped.
                String s = Encoding.Default.GetString(data);
                writer.Write(s);
                // Flushing per call keeps the file current, at the cost of one stream flush per
                // record.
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
                // A range outside data throws from GetString.
                String s = Encoding.Default.GetString(data, index, count);
                writer.Write(s);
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
