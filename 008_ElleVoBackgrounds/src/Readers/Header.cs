/*
 * Holds the fixed header that ShapeFileReader.Load parses at the start of the binary file.
 * FromBinaryReader reads nine 32-bit integers and then eight doubles, 100 bytes in all, so the
 * reader must sit at the stream's start. Bounds turns the X and Y extents into a WPF Rect for the
 * whole file.
 */
using System;
using System.IO;
using System.Windows;

namespace ElleVo.Backgrounds.Readers
{
    public class Header
    {
        public int FileCode { get; set; }
        public int Unused1 { get; set; }
        public int Unused2 { get; set; }
        public int Unused3 { get; set; }
        public int Unused4 { get; set; }
        public int Unused5 { get; set; }
        public int FileLength { get; set; }
        public int Version { get; set; }
        public ShapeType Shape { get; set; }
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public double ZMin { get; set; }
        public double ZMax { get; set; }
        public double MMin { get; set; }
        public double MMax { get; set; }
        /// <summary>
        /// A Rect built from two points is the smallest rectangle holding both, so passing (XMin,
        /// YMax) and (XMax, YMin) equals passing the min and max corners. For example, X 0..5 and Y
        /// 10..20 give X=0, Y=10, Width=5, Height=10.
        /// </summary>
        public Rect Bounds { get { return new Rect(new Point(XMin, YMax), new Point(XMax, YMin)); } }

        /// <summary>
        /// Object initializer assignments run top to bottom, which fixes the read order. The first
        /// seven integers pass through BinaryUtilities.Swap, while Version, Shape and every double
        /// are read as stored.
        /// </summary>
        public static Header FromBinaryReader(BinaryReader reader)
        {
            var headerResult =
            new Header
            {
                FileCode = BinaryUtilities.Swap(reader.ReadInt32()),
                Unused1 = BinaryUtilities.Swap(reader.ReadInt32()),
                Unused2 = BinaryUtilities.Swap(reader.ReadInt32()),
                Unused3 = BinaryUtilities.Swap(reader.ReadInt32()),
                Unused4 = BinaryUtilities.Swap(reader.ReadInt32()),
                Unused5 = BinaryUtilities.Swap(reader.ReadInt32()),
                FileLength = BinaryUtilities.Swap(reader.ReadInt32()),
                Version = reader.ReadInt32(),
                Shape = (ShapeType)reader.ReadInt32(),
                XMin = reader.ReadDouble(),
                YMin = reader.ReadDouble(),
                XMax = reader.ReadDouble(),
                YMax = reader.ReadDouble(),
                ZMin = reader.ReadDouble(),
                ZMax = reader.ReadDouble(),
                MMin = reader.ReadDouble(),
                MMax = reader.ReadDouble(),
            };

            return headerResult;
        }
    }
}
