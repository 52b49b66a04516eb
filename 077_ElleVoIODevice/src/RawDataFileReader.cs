/*
 * Opens a recorded raw file for playback. It checks the header, maps stream ids to sources, then
 * scans the file once for the first and last input timestamps before rewinding to the first tag.
 * Each tag in the body is followed by a four-byte length, so the scan can also walk backwards from
 * the end. ReadNext then returns input records one at a time, converting their system timestamps
 * with the latest offset tag seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ElleVo.IODevice
{
    /// <summary>
    /// Provides the functionality to read raw data from a recorded file.
    /// </summary>
    public class RawDataFileReader : IDisposable
    {
        private FileStream fileStream;
        private BinaryReader reader;
        /// <summary>
        /// Filled from the header so ReadNext can turn a tag's stream id back into its source Guid.
        /// </summary>
        private Dictionary<ushort, Guid> streamIdToSource;
        private List<RawDataSource> sources;

        public RawDataFileReader(string fileName)
        {
            fileStream = File.Open(fileName, FileMode.Open);
            reader = new BinaryReader(fileStream);

            streamIdToSource = new Dictionary<ushort, Guid>();

            RawFileHeader header = new RawFileHeader();
            // Throws InvalidDataException when the signature or version bytes do not match.
            header.Read(reader);
            sources = new List<RawDataSource>(header.Sources.Count());

            foreach (RawDataSourceHeader rsh in header.Sources)
            {
                sources.Add(new RawDataSource { SourceId = rsh.SourceId, TypeName = rsh.TypeName, Name = rsh.Name });
                streamIdToSource[rsh.StreamId] = rsh.SourceId;
            }

            // Skips the length word the writer stores right after the header.
            ReadTagLength();
            // Must come last: it saves the stream position and restores it, so ReadNext starts at
            // the first tag.
            ReadDuration();
        }


        /// <summary>
        /// Gets or sets the UTC to System time tick offset such that UTC(DateTime.Now) = Sys(Global.TickCount) + SysToUtcOffset.
        /// </summary>
        /// <value> The current SysToUtcOffset calculation.</value>
        private DateTime SysToUtcOffset { get; set; }

        public TimeSpan StartSystemTime { get; protected set; }

        public TimeSpan EndSystemTime { get; protected set; }

        /// <summary>
        /// Uses whichever offset is held now, and ReadNext replaces it at each offset tag. An
        /// offset plus 90 s of system time gives a UTC value 90 s after that offset.
        /// </summary>
        public DateTime StartUtcTime
        {
            get { return SysToUtcOffset + StartSystemTime; }
        }

        public DateTime EndUtcTime
        {
            get { return SysToUtcOffset + EndSystemTime; }
        }

        public IEnumerable<RawDataSource> Sources { get { return sources; } }

        /// <summary>
        /// Returns null at end of file. Output tags are passed over, and offset tags update
        /// SysToUtcOffset before later input records are converted.
        /// </summary>
        public RawDataEventArgs ReadNext()
        {
            Tag t;

            do
            {
                t = ReadNextTag();
                if (t == null) break;

                if (t is RawInputDataTag)
                {
                    Guid sourceId;
                    RawInputDataTag rt = t as RawInputDataTag;
                    if (streamIdToSource.TryGetValue(rt.StreamId, out sourceId))
                    {
                        return new RawDataEventArgs(sourceId, t.Timestamp, SysToUtcOffset + t.Timestamp, t.Data);
                    }
                }
                else if (t is SysToUtcOffsetTag)
                {
                    SysToUtcOffsetTag sut = t as SysToUtcOffsetTag;
                    SysToUtcOffset = sut.SysToUtcOffset;
                }
            } 
            while (!(t is RawInputDataTag));

            return null;
        }

        private uint ReadTagLength()
        {
            return reader.ReadUInt32();
        }

        /// <summary>
        /// Reads a two-byte type, the matching tag body, then the trailing length. Exceptions are
        /// swallowed, so at end of stream the first read throws and null comes back. An unknown
        /// type also gives null.
        /// </summary>
        internal Tag ReadNextTag()
        {
            Tag tag = null;

            try
            {
                var tagType = (TagType)reader.ReadUInt16();

                switch (tagType)
                {
                    case TagType.RawInputData:
                        tag = new RawInputDataTag();
                        tag.Read(reader);
                        break;

                    case TagType.RawOutputData:
                        tag = new RawOutputDataTag();
                        tag.Read(reader);
                        break;

                    case TagType.SysToUtcOffset:
                        tag = new SysToUtcOffsetTag();
                        tag.Read(reader);
                        break;

                    default:
                        break;
                }

                ReadTagLength();
            }
            catch (Exception)
            {
            }

            return tag;
        }

        /// <summary>
        /// The forward pass stops at the first input tag and records any offset tag found before
        /// it.
        /// </summary>
        private void ReadDuration()
        {
            long pos = fileStream.Position;

            Tag tag;

            do
            {
                tag = ReadNextTag();
                if (tag is RawInputDataTag)
                {
                    StartSystemTime = (tag as RawInputDataTag).Timestamp;
                    break;
                }
                else if (tag is SysToUtcOffsetTag)
                {
                    SysToUtcOffset = (tag as SysToUtcOffsetTag).SysToUtcOffset;
                }
            }
            while (tag != null);

            // Each backward step reads a trailing length, jumps back length + 4 bytes to the tag
            // start, reads the tag, and jumps back again. Example: a 30-byte last tag in a
            // 1000-byte file has its length at 996 and starts at 966, and the next step then reads
            // at 962.
            fileStream.Seek(0, SeekOrigin.End);

            do
            {
                fileStream.Seek(-4, SeekOrigin.Current);
                uint tagLength = ReadTagLength();
                fileStream.Seek(-(tagLength + 4), SeekOrigin.Current);
                tag = ReadNextTag();
                fileStream.Seek(-(tagLength + 4), SeekOrigin.Current);

                if (tag is RawInputDataTag)
                {
                    EndSystemTime = (tag as RawInputDataTag).Timestamp;
                    break;
                }
            }
            while (tag != null);

            fileStream.Position = pos;
        }
        #region IDisposable Members

        public void Dispose()
        {
            OnDispose();
        }

        #endregion

        /// <summary>
        /// Disposes the reader before the stream it wraps.
        /// </summary>
        protected virtual void OnDispose()
        {
            reader.Dispose();
            fileStream.Dispose();
        }
    }
}
