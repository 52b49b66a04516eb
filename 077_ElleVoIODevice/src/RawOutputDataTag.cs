using System.IO;

namespace ElleVo.IODevice
{
    /// <summary>
    /// Output tag type.
    /// </summary>
    public class RawOutputDataTag : Tag
    {
        public RawOutputDataTag()
        {
            TagType = TagType.RawOutputData;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="w">The writer.</param>
        /// <returns>total bytes written</returns>
        public override long Write(BinaryWriter w)
        {
            // Only Data[Index..Index+Count) is written, with Count as its length. The bytes on
            // disk therefore match the base tag layout and are read back with the base Read. After
            // reading, Index and Count are zero and Data holds just those bytes.
            long startPos = w.Seek(0, SeekOrigin.Current);
            w.Write((ushort)TagType);
            w.Write(StreamId);
            w.Write(Timestamp.Ticks);
            w.Write(Count);
            w.Write(Data, Index, Count);
            long endPos = w.Seek(0, SeekOrigin.Current);
            return endPos - startPos;
        }

        #endregion
    }
}
