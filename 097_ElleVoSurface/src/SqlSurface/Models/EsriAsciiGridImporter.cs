/*
 * Reads an ESRI ASCII grid. The constructor parses the header and works out the grid origin; the
 * caller then pulls the values either as a lazy stream of Point3D from LoadPoints, or as a
 * PackedGrid from LoadPackedGrid or its async wrapper. The header parser and both readers share
 * the TextReader and pendingLine. The first data line, read while looking for the end of the
 * header, waits in pendingLine and is returned first by ReadDataLine. Both readers consume the
 * same reader from wherever it stands, so one instance yields its data once. Disposing the
 * importer disposes the reader it was given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Surface.SqlSurface.Models
{
    internal class EsriAsciiGridImporter : IPoint3DImporter, IDisposable, IPackedGridImporter
    {
        /// <summary>
        /// Bits record which header keys were seen. HasFlag on a complete combination ignores extra
        /// bits, so a NODATA_VALUE line or both origin styles being present does not fail the
        /// check.
        /// </summary>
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
            CompleteWithCorner = NCols | NRows | XllCorner | YllCorner | CellSize,
            CompleteWithCenter = NCols | NRows | XllCenter | YllCenter | CellSize
        }

        public const string NCOLS = "NCOLS";
        public const string NROWS = "NROWS";
        public const string XLLCORNER = "XLLCORNER";
        public const string YLLCORNER = "YLLCORNER";
        public const string XLLCENTER = "XLLCENTER";
        public const string YLLCENTER = "YLLCENTER";
        public const string CELLSIZE = "CELLSIZE";
        public const string NODATA_VALUE = "NODATA_VALUE";
        private readonly TextReader textReader;
        private string pendingLine;
        private bool disposedValue;

        public EsriAsciiGridImporter(TextReader textReader)
        {
            if (textReader == null)
            {
                throw new ArgumentNullException();
            }

            // Default used when the header has no NODATA_VALUE line; ParseHeader overwrites it
            // when one is found.
            NoDataValue = -9999;
            this.textReader = textReader;
            // Parsing here throws IOException on an incomplete header, so every constructed
            // importer has its size, cell size and origin set.
            ParseHeader(textReader);
        }

        public int NumCols { get; private set; }
        public int NumRows { get; private set; }
        public double CellSize { get; private set; }
        public double XllCorner { get; private set; }
        public double XllCenter { get; private set; }
        public double YllCorner { get; private set; }
        public double YllCenter { get; private set; }
        public double NoDataValue { get; private set; }

        /// <summary>
        /// XOrigin and YOrigin are the centre of the top-left cell, which holds the first value in
        /// the file. For a corner origin of 0,0, cell size 10 and 3 rows, they are 5 and 25.
        /// </summary>
        public double XOrigin { get; private set; }
        public double YOrigin { get; private set; }
        public double GridSpacing => CellSize;
        public int EstimatedNumPoints => NumRows * NumCols;

        private bool ParseHeader(TextReader sr)
        {
            // A header line is a key starting with a letter, then whitespace, then a number with
            // an optional minus sign and fractional part.
            var regex = new System.Text.RegularExpressions.Regex(@"^([A-Za-z]\w*)\s+(-?\d+(.\d+)?)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var succesFullyParsed = HeaderFields.None;
            var keepReading = true;

            // Stops at the first line that is not "key number", which is kept for the data
            // readers, at NODATA_VALUE, or at an unknown key.
            while (keepReading)
            {
                var line = sr.ReadLine();
                if (line == null)
                {
                    break;
                }

                var match = regex.Match(line);
                if (!match.Success)
                {
                    // A data row begins with a digit or a minus sign, so it fails the key pattern
                    // and is saved for ReadDataLine instead of being lost.
                    pendingLine = line;
                    break;
                }

                var field = match.Groups[1].Value;
                if (string.IsNullOrWhiteSpace(field))
                {
                    break;
                }

                var value = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
                if (double.IsNaN(value))
                {
                    break;
                }

                switch (field.ToUpperInvariant())
                {
                    case NCOLS:
                        NumCols = (int)value;
                        succesFullyParsed |= HeaderFields.NCols;
                        break;
                    case NROWS:
                        NumRows = (int)value;
                        succesFullyParsed |= HeaderFields.NRows;
                        break;
                    case XLLCENTER:
                        XllCenter = value;
                        succesFullyParsed |= HeaderFields.XllCenter;
                        break;
                    case XLLCORNER:
                        XllCorner = value;
                        succesFullyParsed |= HeaderFields.XllCorner;
                        break;
                    case YLLCENTER:
                        YllCenter = value;
                        succesFullyParsed |= HeaderFields.YllCenter;
                        break;
                    case YLLCORNER:
                        YllCorner = value;
                        succesFullyParsed |= HeaderFields.YllCorner;
                        break;
                    case CELLSIZE:
                        CellSize = value;
                        succesFullyParsed |= HeaderFields.CellSize;
                        break;
                    case NODATA_VALUE:
                        NoDataValue = value;
                        succesFullyParsed |= HeaderFields.NoDataValue;
                        // NODATA_VALUE ends the header, so the following line is read by
                        // ReadDataLine straight from the reader, with nothing pending.
                        keepReading = false;
                        break;
                    default:
                        // An unknown key also ends the header, and that line is not kept in
                        // pendingLine.
                        keepReading = false;
                        break;
                }
            }

            // Centre fields take precedence when both origin styles are given. For example,
            // yllcenter 100, nrows 3 and cellsize 10 give YOrigin 120, the centre of the top row.
            if (succesFullyParsed.HasFlag(HeaderFields.CompleteWithCenter))
            {
                XOrigin = XllCenter;
                YOrigin = YllCenter + (NumRows - 1) * CellSize;
                return true;
            }

            if (succesFullyParsed.HasFlag(HeaderFields.CompleteWithCorner))
            {
                // Corner origins shift half a cell to reach the centre of the lower-left cell,
                // then move up NumRows - 1 cells. For example, xllcorner 0 and cellsize 10 give
                // XOrigin 5.
                XOrigin = XllCorner + 0.5 * CellSize;
                YOrigin = YllCorner + 0.5 * CellSize + (NumRows - 1) * CellSize;
                return true;
            }

            // Also reached when the reader ends before enough keys have been read.
            throw new IOException("This file is not a valid ESRI ASCII grid file.");
        }

        public IEnumerable<Point3D> LoadPoints()
        {
            var posMapper = new ValuePositionMapper(NumCols, NumRows, CellSize, XOrigin, YOrigin);

            string line;
            while ((line = ReadDataLine()) != null)
            {
                // Values are split on any whitespace, and the mapper advances per value rather
                // than per line, so a grid row wrapped over several lines still gets correct
                // positions.
                var tokens = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                foreach (string token in tokens)
                {
                    var pos = posMapper.Current();
                    // No-data values are not filtered here; they are yielded with Z equal to
                    // NoDataValue.
                    yield return new Point3D { X = pos.X, Y = pos.Y, Z = double.Parse(token, CultureInfo.InvariantCulture) };
                    posMapper.Next();
                }
            }
        }

        /// <summary>
        /// Reads the next data line, starting with the line that ended the header.
        /// </summary>
        private string ReadDataLine()
        {
            var line = pendingLine ?? textReader.ReadLine();
            pendingLine = null;
            return line;
        }

        public Task<PackedGridData> LoadPackedGridAsync(
            IProgress<string> progress,
            CancellationToken cancellationToken,
            double precision = 0.05,
            int tileSize = 16)
        {
            return Task.Run(() =>
            {
                // Task.Run skips a task already cancelled when it is scheduled; this check covers
                // cancellation between scheduling and the start of the work.
                cancellationToken.ThrowIfCancellationRequested();
                return LoadPackedGrid(progress, cancellationToken, precision, tileSize);
            }, cancellationToken);
        }

        public PackedGridData LoadPackedGrid(
            IProgress<string> progress,
            CancellationToken cancellationToken,
            double precision = 0.05,
            int tileSize = 16)
        {
            int pointCount = 0;
            // If every cell is no-data, MinZ and MaxZ come back as double.MaxValue and
            // double.MinValue, with PointCount 0.
            double minZ = double.MaxValue;
            double maxZ = double.MinValue;
            int lineIndex = 0;
            int lastPercent = -1;

            // The row callback ignores rowIndex and takes the next line from the file on each
            // call. minY is the centre of the bottom-left cell, so YOrigin 25 with 3 rows of size
            // 10 gives 5.
            var grid = PackedGrid.CreateBottomToTop(
                precision: precision,
                cellCountX: NumCols,
                cellCountY: NumRows,
                minX: XOrigin,
                minY: YOrigin - ((NumRows - 1) * CellSize),
                cellSizeX: CellSize,
                cellSizeY: CellSize,
                verticalCrs: ElleVo.Geodetics.Geodesy.Instance.VerticalCrs,
                getRowFunc: rowIndex =>
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException(cancellationToken);
                    }

                    // Each grid row is expected on one line. Fewer tokens leave the trailing
                    // entries at 0, and more than NumCols throw IndexOutOfRangeException.
                    string line = ReadDataLine();
                    string[] tokens = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    double[] row = new double[NumCols];

                    double ParseAndUpdateStats(string value)
                    {
                        double z = double.Parse(value, CultureInfo.InvariantCulture);
                        // No-data cells become NaN and are left out of PointCount, MinZ and MaxZ.
                        if (z.EQ(NoDataValue))
                        {
                            return double.NaN;
                        }

                        pointCount++;
                        if (z < minZ)
                        {
                            minZ = z;
                        }
                        if (z > maxZ)
                        {
                            maxZ = z;
                        }
                        return z;
                    }

                    for (int i = 0; i < tokens.Length; i++)
                    {
                        row[i] = ParseAndUpdateStats(tokens[i]);
                    }

                    // Reports at most once per whole percent. With NumRows 200, the first row
                    // reports "Row 1 of 200 0% complete", the second stays silent, and the third
                    // reports "Row 3 of 200 1% complete".
                    int currentLine = lineIndex++;
                    int percentComplete = (int)((currentLine * 100.0) / NumRows);
                    if (percentComplete > lastPercent)
                    {
                        progress?.Report($"Row {lineIndex} of {NumRows} {percentComplete}% complete");
                        lastPercent = percentComplete;
                    }

                    return row;
                });

            return new PackedGridData
            {
                PackedGrid = grid,
                PointCount = pointCount,
                MinZ = minZ,
                MaxZ = maxZ
            };
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The reader passed to the constructor is owned by the importer and disposed
                    // here.
                    textReader.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
