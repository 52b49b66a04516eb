/*
 * Reads a binary geoid grid into a GridGeoidModel. The file holds a header of four doubles and
 * three 32-bit integers, followed by row-major 32-bit floats. The header is read first because
 * ParseGrid sizes and checks the grid from its row and column counts.
 */
using System;
using System.IO;
using System.Text;

namespace ElleVo.Geodetics.Geoid
{
    /// <summary>
    ///     VDatumBinary (*.bin) geoid files used by the NOAA VDatum program.
    /// </summary>
    public class VDatumBinary
    {
        public VDatumBinary(string fileName)
        {
            // FileShare.Read lets other readers open the file while it is loading.
            using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Initialize(stream);
            }
        }

        public VDatumBinary(Stream stream)
        {
            Initialize(stream);
        }

        private void Initialize(Stream stream)
        {
            // With leaveOpen false, disposing the reader also closes the stream, including a
            // stream passed to the Stream constructor.
            using (var binaryReader = new BinaryReader(stream, Encoding.UTF8, false))
            {
                Initialize(binaryReader);
            }
        }

        private void Initialize(BinaryReader sr)
        {
            if (sr == null)
            {
                throw new ArgumentNullException();
            }

            ParseHeader(sr);
            var grid = ParseGrid(sr);

            // The maxima are the last node positions, so 100 columns at 0.25 degrees starting from
            // 200 give XMax 200 + 99 × 0.25 = 224.75.
            GeoidModel = new GridGeoidModel(LongitudeLowerLeft,
                                            LongitudeLowerLeft + ((NumCols - 1) * DeltaLongitude),
                                            LatitudeLowerLeft,
                                            LatitudeLowerLeft + ((NumRows - 1) * DeltaLatitude),
                                            NumRows, NumCols,
                                            DeltaLongitude, DeltaLatitude, NoDataValue, grid);
        }

        public double LatitudeLowerLeft { get; private set; }

        public double LongitudeLowerLeft { get; private set; }

        public double DeltaLatitude { get; private set; }

        public double DeltaLongitude { get; private set; }

        public int NumCols { get; private set; }

        public int NumRows { get; private set; }

        public int Unknown { get; private set; }

        /// <summary>
        /// A fixed marker for missing cells, not read from the file.
        /// </summary>
        public double NoDataValue
        {
            get { return -88.8888; }
        }

        public GeoidModelBase GeoidModel { get; private set; }

        private void ParseHeader(BinaryReader reader)
        {
            LatitudeLowerLeft = reader.ReadDouble();
            LongitudeLowerLeft = reader.ReadDouble();
            DeltaLatitude = reader.ReadDouble();
            DeltaLongitude = reader.ReadDouble();
            NumRows = reader.ReadInt32();
            NumCols = reader.ReadInt32();
            // Read so that the grid starts after the 44-byte header; nothing else here uses it.
            Unknown = reader.ReadInt32();
        }

        private double[,] ParseGrid(BinaryReader reader)
        {
            if (NumRows < 0 || NumCols < 0)
            {
                throw new InvalidDataException("The grid dimensions in the file header are invalid.");
            }

            var stream = reader.BaseStream;
            // Each node takes sizeof(float), which is 4 bytes, so the bytes left after the header
            // must cover rows times columns; the long cast prevents int overflow.
            if (stream.CanSeek && (long)NumRows * NumCols > (stream.Length - stream.Position) / sizeof(float))
            {
                throw new EndOfStreamException("The file is shorter than the grid dimensions in its header require.");
            }

            var grid = new double[NumRows, NumCols];

            // File rows fill grid rows from row 0 upward, so the file must begin at the lower-left
            // latitude. Values are read as little-endian floats and widened to double.
            for (var row = 0; row < NumRows; row++)
            {
                for (var column = 0; column < NumCols; column++)
                {
                    grid[row, column] = reader.ReadSingle();
                }
            }

            return grid;
        }
    }
}
