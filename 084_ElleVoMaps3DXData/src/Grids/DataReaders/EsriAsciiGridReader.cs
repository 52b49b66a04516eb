/*
 * Reads an ESRI ASCII grid file into an InMemoryGrid. EsriAsciiGridImporter parses the header and
 * hands back the remaining lines. The position mapper advances a row and column counter for each
 * value, and each value is stored at that index. The optional callback gets progress and can
 * cancel, which makes LoadData return null. After the values are read, the method checks that
 * exactly rows × columns values arrived. It then turns the top-row origin into the bottom-row
 * minimum that InMemoryGrid expects.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

using ElleVo.Maps3DX.Data.Grids.DataReaders.EsriAsciiGridReaderHelpers;

namespace ElleVo.Maps3DX.Data.Grids.DataReaders
{
    public static class EsriAsciiGridReader
    {
        public static InMemoryGrid LoadData(string path, Func<double, bool> reportProgressAndCheckCancel = null)
        {
            using (var file = new StreamReader(path))
            using (var importer = new EsriAsciiGridImporter(file))
            {
                // Only the mapper's CurrentRow and CurrentColumn are used here, to index the
                // array; the point returned by Current is ignored.
                var mapper = new EsriGridAsciiImporterValuePositionMapper(importer.NumCols, importer.NumRows, importer.CellSize,
                    importer.XOrigin, importer.YOrigin);
                Maps3DXDataUtilities.VerifyGridSize(importer.NumRows, importer.NumCols);
                var data = System.Linq.Enumerable.Range(0, importer.NumRows).Select(_ => new float[importer.NumCols]).ToArray();

                string line;
                var timeOfLastProgressReportCheck = DateTime.UtcNow;
                while ((line = importer.ReadDataLine()) != null)
                {
                    // The callback runs at most once every 250 ms. It receives the stream read
                    // percentage, and returning true stops the load and yields null.
                    if ((reportProgressAndCheckCancel != null) && (timeOfLastProgressReportCheck.AddMilliseconds(250) < DateTime.UtcNow))
                    {
                        timeOfLastProgressReportCheck = DateTime.UtcNow;
                        if (reportProgressAndCheckCancel(Maps3DXDataUtilities.GetReadProgressPercent(file.BaseStream)))
                        {
                            return null;
                        }
                    }

                    // Values are split on any whitespace, so line breaks do not have to match grid
                    // rows; the mapper alone decides where a row ends.
                    foreach (var item in line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    {
                        mapper.Current();
                        var value = double.Parse(item, CultureInfo.InvariantCulture);
                        // Exact equality with the header's NODATA_VALUE, or -9999 when the header
                        // has none, turns the cell into NaN.
                        if (value == importer.NoDataValue)
                        {
                            value = double.NaN;
                        }

                        data[mapper.CurrentRow][mapper.CurrentColumn] = (float)value;
                        mapper.Next();
                    }
                }

                // After exactly NumRows × NumCols values the mapper sits at column 0 of row
                // NumRows. For example, a 2-column by 3-row grid needs 6 values, so short files
                // end here with an IOException.
                if (mapper.CurrentColumn != 0 || mapper.CurrentRow != importer.NumRows)
                {
                    throw new IOException("Could not parse file");
                }

                // YOrigin is the centre of the top row, so the minimum Y is the bottom row. For
                // example, YOrigin 104, 5 rows and cell size 1 give 104 − 4 = 100.
                return new InMemoryGrid(
                    data,
                    importer.XOrigin,
                    importer.CellSize,
                    importer.NumCols,
                    importer.YOrigin - ((importer.NumRows - 1) * importer.CellSize),
                    importer.CellSize,
                    importer.NumRows);
            }
        }
    }
}
