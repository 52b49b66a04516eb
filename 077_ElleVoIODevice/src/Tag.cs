using System;
using System.IO;

namespace ElleVo.IODevice
{
    /// <summary>
    /// Abstract class to represent a tag entry upon which the Raw parsers depend
    /// </summary>
    public abstract class Tag
    {
        /// <summary>
        /// Gets the type of the tag.
        /// </summary>
        /// <value>
        /// The type of the tag.
        /// </value>
        public TagType TagType { get; protected set; }

        /// <summary>
        /// Gets or sets the stream identifier.
        /// </summary>
        /// <value>
        /// The stream identifier.
        /// </value>
        public ushort StreamId { get; set; }

        /// <summary>
        /// Gets or sets the system timestamp.
        /// </summary>
        /// <value>
        /// The system timestamp.
        /// </value>
        public TimeSpan Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data { get; set; }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="w">The writer.</param>
        /// <returns>total bytes written</returns>
        public virtual long Write(BinaryWriter w)
        {
            // The stream must be seekable, because the byte count comes from the position before
            // and after writing. The layout is a 2-byte type, 2-byte stream id, 8-byte ticks,
            // 4-byte length and then the data. That is 16 + n bytes, so 10 data bytes give 26.
            // Null Data throws.
            long startPos = w.Seek(0, SeekOrigin.Current);
            w.Write((ushort)TagType);
            w.Write(StreamId);
            w.Write(Timestamp.Ticks);
            w.Write(Data.Length);
            w.Write(Data);
            long endPos = w.Seek(0, SeekOrigin.Current);
            return endPos - startPos;
        }

        /// <summary>
        /// Reads the specified reader.
        /// </summary>
        /// <param name="r">The r.</param>
        public virtual void Read(BinaryReader r)
        {
            // The caller has already read the type code, so reading starts at the stream id.
            StreamId = r.ReadUInt16();
            Timestamp = new TimeSpan(r.ReadInt64());
            var length = r.ReadInt32();
            Data = r.ReadBytes(length);
        }
    }
}
