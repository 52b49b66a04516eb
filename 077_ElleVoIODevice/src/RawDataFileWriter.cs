using System;
using System.IO;
using ElleVo.Common.Time;

namespace ElleVo.IODevice
{
    /// <summary>
    /// The RawDataFileWriter writes raw data to a raw data file for later playback.
    /// </summary>
    public class RawDataFileWriter : IRawFileWriter
    {
        /// <summary>
        /// Gets the writer used to output raw data.
        /// </summary>
        readonly BinaryWriter writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="RawDataFileWriter" /> class.
        /// </summary>
        /// <param name="fileStream">The file stream used to save the generated file.</param>
        /// <exception cref="ArgumentNullException">fileStream;A <see cref="FileStream"/> instance
        /// is required to store the raw input data.</exception>
        public RawDataFileWriter(FileStream fileStream)
        {
            // This writer takes ownership of the stream, and Dispose closes it. It is used for
            // both the RawData and Binary formats.
            writer = new BinaryWriter(fileStream);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RawDataFileWriter" /> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public RawDataFileWriter(string fileName) :
            this(File.Open(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.Read))
        {
        }

        /// <summary>Adds the input data.</summary>
        /// <param name="sourceId">The identifier of source of the raw data.</param>
        /// <param name="sysTimestamp">The timestamp for the data captured in synchronized system global ticks.</param>
        /// <param name="data">The raw data to save in the file.</param>
        /// <exception cref="ArgumentNullException">data;raw data is required.</exception>
        public void AddInputData(Guid sourceId, TimeSpan sysTimestamp, byte[] data)
        {
            // Only the bytes are stored, without source id or timestamp, so the file holds the
            // bare stream. Null data throws ArgumentNullException. Flushing after every call
            // pushes the bytes to the file at once.
            writer.Write(data);
            writer.Flush();
        }

        /// <summary>Adds the output data.</summary>
        /// <param name="sourceId">The identifier of source of the raw data.</param>
        /// <param name="sysTimestamp">The timestamp for the data captured in synchronized system ticks.</param>
        /// <param name="data">The raw data to save in the file.</param>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <exception cref="ArgumentNullException">data;raw data is required.</exception>
        public void AddOutputData(Guid sourceId, TimeSpan sysTimestamp, byte[] data, int index, int count)
        {
            // An index or count outside data throws ArgumentException from the writer.
            writer.Write(data, index, count);
            writer.Flush();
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
