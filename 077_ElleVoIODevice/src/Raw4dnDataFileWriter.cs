using ElleVo.Common.Time;
using System;
using System.Collections.Generic;
using System.IO;

namespace ElleVo.IODevice
{
    /// <summary>
    /// The Raw4dnDataFileWriter writes raw data to a raw data file for later playback.
    /// </summary>
    public class Raw4dnDataFileWriter : IRawFileWriter
    {
        private BinaryWriter writer;

        /// <summary>
        /// Stream ids are assigned 0, 1, 2 and so on in the order the sources are given, and
        /// lookups cover only those sources.
        /// </summary>
        private ushort nextStreamId = 0;
        private Dictionary<Guid, ushort> sourceToStreamId;

        /// <summary>
        /// Initializes a new instance of the <see cref="Raw4dnDataFileWriter" /> class.
        /// </summary>
        /// <param name="fileStream">The file stream used to save the generated file.</param>
        /// <param name="sources">A collection of raw data sources included in the file.</param>
        /// <exception cref="ArgumentNullException">fileStream;A <see cref="FileStream"/> instance
        /// is required to store the raw input data.</exception>
        /// <exception cref="ArgumentException">Duplicate source.</exception>
        public Raw4dnDataFileWriter(FileStream fileStream, IEnumerable<RawDataSource> sources)
        {
            writer = new BinaryWriter(fileStream);

            sourceToStreamId = new Dictionary<Guid, ushort>();

            // MapSources fills a list eagerly, so a duplicate SourceId throws ArgumentException
            // before any header byte is written.
            RawFileHeader header = new RawFileHeader(MapSources(sources));
            header.Write(writer);

            // This zero sits where a preceding tag's length would be; the reader consumes it
            // straight after the header.
            WriteTagLength(0);

            // An offset tag comes before any data, so UTC times are available for the first input
            // record.
            UpdateSysToUtcOffset();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Raw4dnDataFileWriter" /> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="sources">A collection of raw data sources included in the file.</param>
        public Raw4dnDataFileWriter(string fileName, IEnumerable<RawDataSource> sources) :
            this(File.Open(fileName, FileMode.CreateNew, FileAccess.Write, FileShare.Read), sources)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Raw4dnDataFileWriter" /> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="source">The raw data source included in the file.</param>
        public Raw4dnDataFileWriter(string fileName, RawDataSource source) : this(fileName, new[] { source })
        {
        }

        /// <summary>Adds the input data.</summary>
        /// <param name="sourceId">The identifier of source of the raw data.</param>
        /// <param name="sysTimestamp">The timestamp for the data captured in synchronized system ticks.</param>
        /// <param name="data">The raw data to save in the file.</param>
        public void AddInputData(Guid sourceId, TimeSpan sysTimestamp, byte[] data)
        {
            // Data from a source not named at construction is dropped silently.
            if (sourceToStreamId.ContainsKey(sourceId))
            {
                var t = new RawInputDataTag
                {
                    StreamId = sourceToStreamId[sourceId],
                    Timestamp = sysTimestamp,
                    Data = data
                };
                // The tag is written before its length, which lets a reader walk the file
                // backwards from the end. The length includes the type code, for example 26 for 10
                // data bytes.
                long tagLength = t.Write(writer);
                WriteTagLength((uint)tagLength);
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
            if (sourceToStreamId.ContainsKey(sourceId))
            {
                var t = new RawOutputDataTag
                {
                    StreamId = sourceToStreamId[sourceId],
                    Timestamp = sysTimestamp,
                    Data = data,
                    Index = index,
                    Count = count
                };
                long tagLength = t.Write(writer);
                WriteTagLength((uint)tagLength);
            }
        }

        private void UpdateSysToUtcOffset()
        {
            SysToUtcOffsetTag offset = new SysToUtcOffsetTag(TimeController.SystemToUtcOffset);
            // Takes the offset at call time. Within this class it is called only from the
            // constructor, so each file gets one such tag here.
            uint tagLength = (uint)offset.Write(writer);
            WriteTagLength(tagLength);
        }

        private IEnumerable<RawDataSourceHeader> MapSources(IEnumerable<RawDataSource> sources)
        {
            var result = new List<RawDataSourceHeader>();
            foreach (RawDataSource item in sources)
            {
                if (!sourceToStreamId.ContainsKey(item.SourceId))
                {
                    ushort streamId = nextStreamId++;
                    sourceToStreamId[item.SourceId] = streamId;
                    result.Add(new RawDataSourceHeader(streamId, item));
                }
                else throw new ArgumentException("Duplicate source");
            }
            return result;
        }

        private void WriteTagLength(uint length)
        {
            writer.Write(length);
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
            // Disposing the BinaryWriter also closes the FileStream that was passed in.
            writer.Dispose();
        }

        #endregion
    }
}
