/*
 * Reads and writes the LAS public header block with BinaryReader and BinaryWriter, which use
 * little-endian order as the format does. Deserialize checks the signature and version, then reads
 * each field in file order into a header made by the constructor, and reads the 1.3 and 1.4 fields
 * only for those versions. Serialize writes the same fields in the same order, so the two must
 * change together. Before 1.4 the 32-bit counts are copied into the 64-bit ones on read, but
 * Serialize writes only the legacy counts for those versions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ElleVo.Common.Las.Core
{
    /// <summary>
    /// The public header block of a LAS file (ASPRS LAS 1.0 to 1.4), little-endian as in the file.
    /// Versions 1.0 to 1.2 end at byte 227, 1.3 adds the start of the waveform data packet record
    /// (235 bytes) and 1.4 the extended VLRs and the 64-bit point counts (375 bytes).
    /// </summary>
    public class LasHeader
    {
        /// <summary>
        /// Compared with the first four bytes decoded as ASCII on read, and written as those four
        /// ASCII bytes.
        /// </summary>
        public const string FileSignatureText = "LASF";

        /// <summary>
        /// Size in bytes of the public header block of each version.
        /// </summary>
        public static readonly IReadOnlyDictionary<LasVersion, int> MinHeaderSize = new Dictionary<LasVersion, int>
        {
            { LasVersion.Las10, 227 },
            { LasVersion.Las11, 227 },
            { LasVersion.Las12, 227 },
            { LasVersion.Las13, 235 },
            { LasVersion.Las14, 375 },
        };

        /// <summary>
        /// For a new 1.2 header, HeaderSize and OffsetToPointData are both 227, so the points
        /// follow the header directly. A scale of 0.01 means a stored integer 1234 stands for 12.34
        /// plus the axis offset.
        /// </summary>
        public LasHeader(LasVersion version)
        {
            Version = version;
            // The dictionary indexer throws KeyNotFoundException for a version that has no entry
            // in MinHeaderSize.
            HeaderSize = (ushort)MinHeaderSize[version];
            OffsetToPointData = HeaderSize;
            // These lengths (5 and 15) are fixed here, and both the read and the write loops run
            // over Length, so they set how many counts go through the stream.
            LegacyNumberOfPointsByReturn = new uint[5];
            NumberOfPointsByReturn = new ulong[15];
            XScaleFactor = 0.01;
            YScaleFactor = 0.01;
            ZScaleFactor = 0.01;
            SystemIdentifier = string.Empty;
            GeneratingSoftware = string.Empty;
        }

        public LasVersion Version { get; }

        public ushort FileSourceId { get; set; }
        public GlobalEncoding GlobalEncoding { get; set; }
        public Guid ProjectId { get; set; }

        /// <summary>
        /// At most 32 characters are written.
        /// </summary>
        public string SystemIdentifier { get; set; }

        /// <summary>
        /// At most 32 characters are written.
        /// </summary>
        public string GeneratingSoftware { get; set; }

        public ushort FileCreationDayOfYear { get; set; }
        public ushort FileCreationYear { get; set; }
        public ushort HeaderSize { get; set; }
        public uint OffsetToPointData { get; set; }
        public uint NumberOfVariableLengthRecords { get; set; }
        public byte PointDataRecordFormat { get; set; }
        public ushort PointDataRecordLength { get; set; }

        /// <summary>
        /// The 32-bit point count of LAS 1.0 to 1.3, kept in 1.4 for older readers (0 when the
        /// count does not fit or the format is 6 or above).
        /// </summary>
        public uint LegacyNumberOfPointRecords { get; set; }

        /// <summary>
        /// The property has no setter; the counts are filled and changed in place in the array.
        /// </summary>
        public uint[] LegacyNumberOfPointsByReturn { get; }

        public double XScaleFactor { get; set; }
        public double YScaleFactor { get; set; }
        public double ZScaleFactor { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
        public double ZOffset { get; set; }
        public double MaxX { get; set; }
        public double MinX { get; set; }
        public double MaxY { get; set; }
        public double MinY { get; set; }
        public double MaxZ { get; set; }
        public double MinZ { get; set; }

        /// <summary>
        /// LAS 1.3 and later.
        /// </summary>
        public ulong StartOfWaveformDataPacketRecord { get; set; }

        /// <summary>
        /// LAS 1.4.
        /// </summary>
        public ulong StartOfFirstExtendedVariableLengthRecord { get; set; }

        /// <summary>
        /// LAS 1.4.
        /// </summary>
        public uint NumberOfExtendedVariableLengthRecords { get; set; }

        /// <summary>
        /// The point count. Before 1.4 the file holds only the 32-bit count, which is read into both
        /// this and <see cref="LegacyNumberOfPointRecords"/>.
        /// </summary>
        public ulong NumberOfPointRecords { get; set; }

        /// <summary>
        /// LAS 1.4: 15 returns. Before 1.4 filled from the 5 legacy counts.
        /// </summary>
        public ulong[] NumberOfPointsByReturn { get; }

        /// <summary>
        /// Reads a header from the start of <paramref name="data"/>. Throws if the data is too short
        /// or does not start with "LASF".
        /// </summary>
        public static LasHeader Deserialize(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            using (var reader = new BinaryReader(new MemoryStream(data, false)))
            {
                return Deserialize(reader);
            }
        }

        public static LasHeader Deserialize(BinaryReader reader)
        {
            // ReadBytes returns fewer than four bytes at the end of the stream, so short data
            // gives a shorter string and fails this check.
            var signature = Encoding.ASCII.GetString(reader.ReadBytes(4));
            if (signature != FileSignatureText)
            {
                throw new InvalidDataException("Not a LAS header: the signature is not LASF.");
            }

            var fileSourceId = reader.ReadUInt16();
            var globalEncoding = (GlobalEncoding)reader.ReadUInt16();
            // The Guid constructor throws ArgumentException unless it gets exactly 16 bytes, which
            // happens when the data ends here.
            var projectId = new Guid(reader.ReadBytes(16));
            var major = reader.ReadByte();
            var minor = reader.ReadByte();
            // Major goes in the high byte and minor in the low byte, so 1.3 gives (1 << 8) | 3 =
            // 259. The cast value must match a LasVersion key of MinHeaderSize, or the version is
            // rejected.
            var version = (LasVersion)((major << 8) | minor);
            if (!MinHeaderSize.ContainsKey(version))
            {
                throw new InvalidDataException($"Unknown LAS version {major}.{minor}.");
            }

            // The initializer assigns in written order, and each assignment reads from the stream,
            // so this order is the file's field order. HeaderSize from the file replaces the
            // constructor's default.
            var header = new LasHeader(version)
            {
                FileSourceId = fileSourceId,
                GlobalEncoding = globalEncoding,
                ProjectId = projectId,
                SystemIdentifier = ReadText(reader, 32),
                GeneratingSoftware = ReadText(reader, 32),
                FileCreationDayOfYear = reader.ReadUInt16(),
                FileCreationYear = reader.ReadUInt16(),
                HeaderSize = reader.ReadUInt16(),
                OffsetToPointData = reader.ReadUInt32(),
                NumberOfVariableLengthRecords = reader.ReadUInt32(),
                PointDataRecordFormat = reader.ReadByte(),
                PointDataRecordLength = reader.ReadUInt16(),
                LegacyNumberOfPointRecords = reader.ReadUInt32(),
            };

            for (var i = 0; i < header.LegacyNumberOfPointsByReturn.Length; i++)
            {
                header.LegacyNumberOfPointsByReturn[i] = reader.ReadUInt32();
            }

            header.XScaleFactor = reader.ReadDouble();
            header.YScaleFactor = reader.ReadDouble();
            header.ZScaleFactor = reader.ReadDouble();
            header.XOffset = reader.ReadDouble();
            header.YOffset = reader.ReadDouble();
            header.ZOffset = reader.ReadDouble();
            header.MaxX = reader.ReadDouble();
            header.MinX = reader.ReadDouble();
            header.MaxY = reader.ReadDouble();
            header.MinY = reader.ReadDouble();
            header.MaxZ = reader.ReadDouble();
            header.MinZ = reader.ReadDouble();

            // Byte count: 227 plus 8 for this field gives the 235 of 1.3.
            if (version >= LasVersion.Las13)
            {
                header.StartOfWaveformDataPacketRecord = reader.ReadUInt64();
            }

            // 1.4 adds 8 + 4 + 8 + 15 × 8 = 140 bytes, and 235 + 140 gives its 375.
            if (version >= LasVersion.Las14)
            {
                header.StartOfFirstExtendedVariableLengthRecord = reader.ReadUInt64();
                header.NumberOfExtendedVariableLengthRecords = reader.ReadUInt32();
                header.NumberOfPointRecords = reader.ReadUInt64();
                for (var i = 0; i < header.NumberOfPointsByReturn.Length; i++)
                {
                    header.NumberOfPointsByReturn[i] = reader.ReadUInt64();
                }
            }
            else
            {
                // Versions before 1.4 hold only the 32-bit counts, so the 64-bit fields mirror
                // them; counts 6 to 15 stay 0.
                header.NumberOfPointRecords = header.LegacyNumberOfPointRecords;
                for (var i = 0; i < header.LegacyNumberOfPointsByReturn.Length; i++)
                {
                    header.NumberOfPointsByReturn[i] = header.LegacyNumberOfPointsByReturn[i];
                }
            }

            return header;
        }

        /// <summary>
        /// Writes the header block of <see cref="Version"/> at the writer's position.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            writer.Write(Encoding.ASCII.GetBytes(FileSignatureText));
            writer.Write(FileSourceId);
            writer.Write((ushort)GlobalEncoding);
            writer.Write(ProjectId.ToByteArray());
            // This splits the version again the same way it was packed on read: high byte major,
            // low byte minor.
            writer.Write((byte)((ushort)Version >> 8));
            writer.Write((byte)((ushort)Version & 0xFF));
            WriteText(writer, SystemIdentifier, 32);
            WriteText(writer, GeneratingSoftware, 32);
            writer.Write(FileCreationDayOfYear);
            writer.Write(FileCreationYear);
            writer.Write(HeaderSize);
            writer.Write(OffsetToPointData);
            writer.Write(NumberOfVariableLengthRecords);
            writer.Write(PointDataRecordFormat);
            writer.Write(PointDataRecordLength);
            // This is written as stored and is not derived from NumberOfPointRecords, so callers
            // must keep the two in step.
            writer.Write(LegacyNumberOfPointRecords);
            foreach (var count in LegacyNumberOfPointsByReturn)
            {
                writer.Write(count);
            }

            writer.Write(XScaleFactor);
            writer.Write(YScaleFactor);
            writer.Write(ZScaleFactor);
            writer.Write(XOffset);
            writer.Write(YOffset);
            writer.Write(ZOffset);
            writer.Write(MaxX);
            writer.Write(MinX);
            writer.Write(MaxY);
            writer.Write(MinY);
            writer.Write(MaxZ);
            writer.Write(MinZ);

            if (Version >= LasVersion.Las13)
            {
                writer.Write(StartOfWaveformDataPacketRecord);
            }

            // For earlier versions NumberOfPointRecords and NumberOfPointsByReturn are not written
            // at all; only the legacy fields carry the counts.
            if (Version >= LasVersion.Las14)
            {
                writer.Write(StartOfFirstExtendedVariableLengthRecord);
                writer.Write(NumberOfExtendedVariableLengthRecords);
                writer.Write(NumberOfPointRecords);
                foreach (var count in NumberOfPointsByReturn)
                {
                    writer.Write(count);
                }
            }
        }

        /// <summary>
        /// Fixed-size ASCII field, padded with NULs; the text ends at the first NUL.
        /// </summary>
        private static string ReadText(BinaryReader reader, int size)
        {
            var text = Encoding.ASCII.GetString(reader.ReadBytes(size));
            var end = text.IndexOf('\0');
            // With no NUL, all 32 characters make up the text.
            return end >= 0 ? text.Substring(0, end) : text;
        }

        private static void WriteText(BinaryWriter writer, string text, int size)
        {
            // The new array is all zeros, so whatever the text does not cover is NUL padding.
            var bytes = new byte[size];
            if (!string.IsNullOrEmpty(text))
            {
                var encoded = Encoding.ASCII.GetBytes(text);
                // Text longer than the field is cut off; for example, a 40-character text keeps
                // its first 32 characters and ends without a NUL.
                Array.Copy(encoded, bytes, Math.Min(encoded.Length, size));
            }

            writer.Write(bytes);
        }
    }
}
