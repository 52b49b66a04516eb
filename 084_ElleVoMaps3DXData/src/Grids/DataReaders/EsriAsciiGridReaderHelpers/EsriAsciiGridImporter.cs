/*
 * Parses the header of an ESRI ASCII grid from a TextReader, then hands out the remaining lines
 * one at a time. The constructor reads header lines until a line does not match "key number", an
 * unknown key appears, or NODATA_VALUE is read. It records which keys were seen in a flags value.
 * From the centre or corner form of the origin it computes XOrigin and YOrigin, the centre of the
 * top-left cell. ReadDataLine first returns any line the header parser read ahead, then reads from
 * the reader. LoadPoints and EsriAsciiGridReader both consume data this way. The importer owns the
 * reader and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Data.Grids.DataReaders.EsriAsciiGridReaderHelpers
{
    internal class EsriAsciiGridImporter : IDisposable
    {
        /// <summary>
        /// Header keys are upper-cased with ToUpperInvariant before they are compared with these
        /// constants, so keys in any letter case are accepted.
        /// </summary>
        public const string NCOLS = "NCOLS";
        public const string NROWS = "NROWS";
        public const string XLLCORNER = "XLLCORNER";
        public const string YLLCORNER = "YLLCORNER";
        public const string XLLCENTER = "XLLCENTER";
        public const string YLLCENTER = "YLLCENTER";
        public const string CELLSIZE = "CELLSIZE";
        public const string NODATA_VALUE = "NODATA_VALUE";

        private readonly TextReader textReader;
        /// <summary>
        /// Holds the first data line, which the header loop must read before it can tell that the
        /// line is not a header; ReadDataLine returns it first.
        /// </summary>
        private string pendingLine;
        private bool isDisposed;

        [Flags]
        private enum HeaderFields
        {
            None = 0,
            NCols = 1,
            NRows = 2,
            CellSize = 4,
            XllCorner = 8,
            XllCenter = 16,
            YllCorner = 32,
            YllCenter = 64,
            NoDataValue = 128,
            /// <summary>
            /// A header is usable only when all five fields of one form are present; NODATA_VALUE
            /// is optional.
            /// </summary>
            CompleteWithCorner = NCols | NRows | CellSize | XllCorner | YllCorner,
            CompleteWithCenter = NCols | NRows | CellSize | XllCenter | YllCenter,
        }

        public EsriAsciiGridImporter(TextReader textReader)
        {
            if (textReader == null)
            {
                throw new ArgumentNullException();
            }

            // Used when the header has no NODATA_VALUE line.
            NoDataValue = -9999.0;
            this.textReader = textReader;

            // The header is parsed in the constructor, so every property is set once construction
            // succeeds; an incomplete header throws IOException from here.
            ParseHeader(textReader);
        }

        /// <summary>
        /// Gets or sets the number of cols.
        /// </summary>
        public int NumCols { get; private set; }

        /// <summary>
        /// Gets or sets the number of rows.
        /// </summary>
        public int NumRows { get; private set; }

        /// <summary>
        /// Gets or sets the size of the cell.
        /// </summary>
        /// <value>The size of the cell.</value>
        public double CellSize { get; private set; }

        /// <summary>
        /// Gets or sets the X ll corner.
        /// </summary>
        public double XllCorner { get; private set; }

        /// <summary>
        /// Gets or sets the x llcenter.
        /// </summary>
        public double XllCenter { get; private set; }

        /// <summary>
        /// Gets or sets the Y ll corner.
        /// </summary>
        /// <value>The Y ll corner.</value>
        public double YllCorner { get; private set; }

        /// <summary>
        /// Gets or sets the y llcenter.
        /// </summary>
        public double YllCenter { get; private set; }

        /// <summary>
        /// Gets or sets the no data value.
        /// </summary>
        public double NoDataValue { get; private set; }

        /// <summary>
        /// Centre of the top-left cell, derived in ParseHeader from either the centre or the corner
        /// origin form.
        /// </summary>
        public double XOrigin { get; private set; }

        public double YOrigin { get; private set; }

        public double GridSpacing
        {
            get { return CellSize; }
        }

        public int EstimatedNumPoints
        {
            get { return NumRows * NumCols; }
        }

        private bool ParseHeader(TextReader sr)
        {
            // The key must begin with a letter and the value with an optional minus and a digit. A
            // data row begins with a number, so it fails this match and ends the header.
            var re = new Regex(@"^([A-Za-z]\w*)\s+(-?\d+(.\d+)?)", RegexOptions.IgnoreCase);
            var hasHeader = HeaderFields.None;
            bool hasMoreHeaders = true;
            string line;
            // Header parsing stops at the first line that does not match, and that line is kept
            // for ReadDataLine. Parsing also stops after NODATA_VALUE or an unknown key, both of
            // which are consumed.
            while (hasMoreHeaders && (line = sr.ReadLine()) != null)
            {
                var m = re.Match(line);
                if (!m.Success)
                {
                    // The read-ahead line is kept so that the first data row is not lost.
                    pendingLine = line;
                    break;
                }

                var code = m.Groups[1].Value;
                if (string.IsNullOrWhiteSpace(code))
                {
                    break;
                }

                // Header values are parsed with the invariant culture.
                var value = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                if (double.IsNaN(value))
                {
                    break;
                }

                switch (code.ToUpperInvariant())
                {
                    case NCOLS:
                        // The value is parsed as a double and truncated to int, so "10.7" gives 10
                        // columns.
                        NumCols = (int)value;
                        hasHeader |= HeaderFields.NCols;
                        break;
                    case NROWS:
                        NumRows = (int)value;
                        hasHeader |= HeaderFields.NRows;
                        break;
                    case XLLCENTER:
                        XllCenter = value;
                        hasHeader |= HeaderFields.XllCenter;
                        break;
                    case XLLCORNER:
                        XllCorner = value;
                        hasHeader |= HeaderFields.XllCorner;
                        break;
                    case YLLCENTER:
                        YllCenter = value;
                        hasHeader |= HeaderFields.YllCenter;
                        break;
                    case YLLCORNER:
                        YllCorner = value;
                        hasHeader |= HeaderFields.YllCorner;
                        break;
                    case CELLSIZE:
                        CellSize = value;
                        hasHeader |= HeaderFields.CellSize;
                        break;
                    case NODATA_VALUE:
                        NoDataValue = value;
                        hasHeader |= HeaderFields.NoDataValue;
                        // NODATA_VALUE ends the header, so the next line is read straight from the
                        // reader as data.
                        hasMoreHeaders = false;
                        break;

                    default:
                        hasMoreHeaders = false;
                        break; // header with unknown attribute name
                }
            }

            // The centre form is checked first, so it wins when both forms are complete. For
            // example, YllCenter 100, 5 rows and cell size 2 give YOrigin 100 + 4 × 2 = 108.
            if (hasHeader.HasFlag(HeaderFields.CompleteWithCenter))
            {
                XOrigin = XllCenter;
                YOrigin = YllCenter + ((NumRows - 1) * CellSize);
                return true;
            }

            if (hasHeader.HasFlag(HeaderFields.CompleteWithCorner))
            {
                // The corner form adds half a cell to reach the centre. For example, XllCorner 0,
                // YllCorner 0, cell size 10 and 3 rows give XOrigin 5 and YOrigin 5 + 20 = 25.
                XOrigin = XllCorner + .5 * CellSize;
                YOrigin = YllCorner + .5 * CellSize + ((NumRows - 1) * CellSize);
                return true;
            }

            throw new IOException("This file is not a valid ESRI ASCII grid file.");
        }

        /// <summary>
        /// A lazy iterator that reads nothing until it is enumerated, and it must be enumerated
        /// before disposal. It pulls from the same reader as ReadDataLine, so it competes with any
        /// other caller for lines. Z is the raw parsed value; NODATA_VALUE is not changed into NaN
        /// here.
        /// </summary>
        public IEnumerable<Point3D> LoadPoints()
        {
            var posMapper = new EsriGridAsciiImporterValuePositionMapper(NumCols, NumRows, CellSize, XOrigin, YOrigin);

            string line;
            while ((line = ReadDataLine()) != null)
            {
                var columns = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                foreach (var column in columns)
                {
                    var p = posMapper.Current();
                    yield return new Point3D { X = p.X, Y = p.Y, Z = double.Parse(column, CultureInfo.InvariantCulture) };
                    posMapper.Next();
                }
            }
        }

        /// <summary>
        /// Reads the next data line, starting with the line that ended the header.
        /// </summary>
        public string ReadDataLine()
        {
            var line = pendingLine ?? textReader.ReadLine();
            // The buffered line is cleared so that it is returned only once.
            pendingLine = null;
            return line;
        }

        /// <summary>
        /// isDisposed makes repeated calls harmless; the reader passed to the constructor is
        /// disposed here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            if (disposing)
            {
                textReader.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
