using System;
using System.IO;

namespace ElleVo.IODevice
{
    /// <summary>
    /// Represents the RawDataSource header that is hosted by the raw file.
    /// </summary>
    internal class RawDataSourceHeader
    {
        #region Constructor

        /// <summary>
        /// Creates new instance of <see cref="RawDataSourceHeader"/> class.
        /// </summary>
        public RawDataSourceHeader()
        { }

        /// <summary>
        /// The descriptive fields are copied from the source, while the stream id comes from the
        /// writer's mapping.
        /// </summary>
        public RawDataSourceHeader(ushort streamId, RawDataSource item)
        {
            StreamId = streamId;
            SourceId = item.SourceId;
            TypeName = item.TypeName;
            Name = item.Name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the streamId that is used to map to the source Id.
        /// </summary>
        public ushort StreamId { get; protected set; }

        /// <summary>
        /// Gets the unique sourceId
        /// </summary>
        public Guid SourceId { get; protected set; }

        /// <summary>
        /// Gets the name of the type of stream.
        /// </summary>
        public string TypeName { get; protected set; }

        /// <summary>
        /// Gets the name of the stream.
        /// </summary>
        public string Name { get; protected set; }

        #endregion

        #region Internal Methods 

        /// <summary>
        /// Writes the Raw data source header using the specified writer.
        /// </summary>
        /// <param name="w">The writer.</param>
        internal void Write(BinaryWriter w)
        {
            // Each entry holds a 2-byte stream id, 16 Guid bytes and two length-prefixed UTF-8
            // strings. A null TypeName or Name throws. For example, a Name of "COM1" takes 5
            // bytes.
            w.Write(StreamId);
            w.Write(SourceId.ToByteArray());
            w.Write(TypeName);
            w.Write(Name);
        }

        /// <summary>
        /// Reads the Raw data source header using the specified reader.
        /// </summary>
        /// <param name="r">The reader. </param>
        internal void Read(BinaryReader r)
        {
            // Fields must be read in exactly the order Write puts them.
            StreamId = r.ReadUInt16();
            SourceId = new Guid(r.ReadBytes(16));
            TypeName = r.ReadString();
            Name = r.ReadString();
        }

        #endregion
    }
}
