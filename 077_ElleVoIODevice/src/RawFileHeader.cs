using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ElleVo.IODevice
{
    /// <summary>
    /// Raw file header of dornetia file format.
    /// </summary>
    internal class RawFileHeader
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="RawFileHeader"/> class.
        /// </summary>
        public RawFileHeader()
        { }

        /// <summary>
        /// Write enumerates the sources twice, once for the count and once for the entries, so the
        /// sequence must yield the same items both times.
        /// </summary>
        public RawFileHeader(IEnumerable<RawDataSourceHeader> sources)
        {
            Sources = sources;
        }

        #endregion

        #region constants

        /// <summary>
        /// The layout is five signature bytes, one version byte, two reserved bytes, an int32
        /// source count, and then the source entries. That makes 12 bytes before the first entry.
        /// </summary>
        private const byte Signature1 = 0x34;
        private const byte Signature2 = 0x44;
        private const byte Signature3 = 0x4E;
        private const byte Signature4 = 0x61;
        private const byte Signature5 = 0x76;
        private const byte Version = 0x01;

        #endregion

        #region Variables

        byte Reserved1 = 0x00;
        byte Reserved2 = 0x00;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the raw data sources.
        /// </summary>
        internal IEnumerable<RawDataSourceHeader> Sources { get; private set; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Writes the file header with the specified writer.
        /// </summary>
        /// <param name="w">The writer used to write the file.</param>
        internal void Write(BinaryWriter w)
        {
            //File Signature
            w.Write(Signature1);
            w.Write(Signature2);
            w.Write(Signature3);
            w.Write(Signature4);
            w.Write(Signature5);

            //File Version
            w.Write(Version);

            //Reserved1
            w.Write(Reserved1);

            //Reserved2
            w.Write(Reserved2);

            w.Write(Sources.Count());

            foreach (RawDataSourceHeader sh in Sources)
            {
                sh.Write(w);
            }
        }

        /// <summary>
        /// Reads the file header with the specified reader.
        /// </summary>
        /// <param name="r">The reader used to read the file.</param>
        /// <exception cref="System.IO.InvalidDataException">
        /// Raised when an invalid header is discovered.  This usually means that the file is not
        /// a velbezo raw file format.
        /// </exception>
        internal void Read(BinaryReader r)
        {
            // Bytes are checked in write order. Any mismatch, including a different version,
            // throws InvalidDataException. The reserved bytes are read but never checked. A stream
            // that is too short throws EndOfStreamException.
            var b = r.ReadByte();
            if (b == Signature1)
            {
                b = r.ReadByte();
                if (b == Signature2)
                {
                    b = r.ReadByte();
                    if (b == Signature3)
                    {
                        b = r.ReadByte();
                        if (b == Signature4)
                        {
                            b = r.ReadByte();
                            if (b == Signature5)
                            {
                                b = r.ReadByte();
                                if (b == Version)
                                {
                                    r.ReadByte();
                                    r.ReadByte();
                                    Sources = ReadDataSources(r);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            throw new InvalidDataException("Invalid file format");
        }

        internal IEnumerable<RawDataSourceHeader> ReadDataSources(BinaryReader r)
        {
            // A negative count makes the List constructor throw ArgumentOutOfRangeException, and
            // zero gives no sources.
            int count = r.ReadInt32();
            var result = new List<RawDataSourceHeader>(count);
            for (int i = 0; i < count; i++)
            {
                RawDataSourceHeader rsh = new RawDataSourceHeader();
                rsh.Read(r);
                result.Add(rsh);
            }
            return result;
        }

        #endregion
    }
}
