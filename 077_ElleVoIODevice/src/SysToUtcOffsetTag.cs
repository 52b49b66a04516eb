using System;
using System.IO;

namespace ElleVo.IODevice
{
    /// <summary>
    /// SysToUtcOffsetTag tag type.
    /// </summary>
    public class SysToUtcOffsetTag : Tag
    {
        public SysToUtcOffsetTag()
        {
            TagType = TagType.SysToUtcOffset;
        }

        /// <summary>
        /// StreamId and Timestamp stay zero when the tag is built this way.
        /// </summary>
        public SysToUtcOffsetTag(DateTime sysToUtcOffset)
        {
            TagType = TagType.SysToUtcOffset;
            SysToUtcOffset = sysToUtcOffset;
        }

        #region Properties

        /// <summary>
        /// Gets the sys to UTC offset.
        /// </summary>
        public DateTime SysToUtcOffset { get; protected set; }

        /// <summary>
        /// Gets or sets the status as to whether UTC time is synchronized?
        /// </summary>
        public UtcTimeSyncStatus UtcTimeSyncStatus { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="w">The writer.</param>
        /// <returns>total bytes written</returns>
        public override long Write(BinaryWriter w)
        {
            long startPos = w.Seek(0, SeekOrigin.Current);
            w.Write((ushort)TagType);
            w.Write(StreamId);
            w.Write(Timestamp.Ticks);

            // The offset is stored as 8 bytes of DateTime ticks in the machine's byte order,
            // making 24 bytes in all. UtcTimeSyncStatus is neither written nor read.
            Data = BitConverter.GetBytes(SysToUtcOffset.Ticks);
            w.Write(Data.Length);
            w.Write(Data);
            long endPos = w.Seek(0, SeekOrigin.Current);
            return endPos - startPos;
        }

        /// <summary>
        /// Reads the specified reader.
        /// </summary>
        /// <param name="r">The r.</param>
        public override void Read(BinaryReader r)
        {
            StreamId = r.ReadUInt16();
            Timestamp = new TimeSpan(r.ReadInt64());
            var length = r.ReadInt32();
            Data = r.ReadBytes(length);
            // Data shorter than 8 bytes makes BitConverter throw. The DateTime comes back with
            // Kind Unspecified.
            SysToUtcOffset = new DateTime(BitConverter.ToInt64(Data, 0));
        }

        #endregion
    }
}
