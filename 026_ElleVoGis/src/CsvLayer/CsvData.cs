/*
 * Reads comma-separated lines from a file into a list of position items and turns that list into
 * map geometry, skipping any line that fails to parse. CreateFromFile builds an instance and
 * stores the items that Read yields lazily into CsvItems. ToSpatialEntities and
 * ToMapPolylinePoints then sample that list, keeping every nStep-th item. Column positions come
 * from the ParsingConfig passed to the constructor. The spatial output is an RBush index that
 * holds error ellipses and, when any item has a valid heading, a second set of heading-oriented
 * ellipses.
 */
namespace ElleVo.Gis.CsvLayer
{
    using ElleVo.Common.Cad;
    using ElleVo.Common.Cad.SpatialIndex;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Units;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;

    internal class CsvData
    {
        private ParsingConfig parsingConfig;

        public static CsvData CreateFromFile(string fileName, ParsingConfig parsingConfig)
        {
            CsvData data = new CsvData(parsingConfig);
            // ToList runs the deferred Read enumeration once, here, so the whole file is read
            // before the method returns and CsvItems can be enumerated many times without reading
            // the file again.
            data.CsvItems = data.Read(fileName).ToList();

            return data;
        }

        private double minEasting = double.MaxValue;
        private double maxEasting = double.MinValue;

        private double minNorthing = double.MaxValue;
        private double maxNorthing = double.MinValue;

        public CsvData(ParsingConfig parsingConfig)
        {
            this.parsingConfig = parsingConfig;
        }

        public Length MinEasting => Length.FromMetres(this.minEasting);
        public Length MaxEasting => Length.FromMetres(this.maxEasting);

        public Length MinNorthing => Length.FromMetres(this.minNorthing);
        public Length MaxNorthing => Length.FromMetres(this.maxNorthing);

        public IReadOnlyList<EnItem> CsvItems { get; private set; }

        public IEnumerable<EnItem> Read(string fileName)
        {
            // The file is opened read-only with FileShare.ReadWrite, so a file that another
            // process still has open for writing can be read. The stream goes to the Stream
            // overload, whose reader is disposed when enumeration ends.
            return this.Read(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        private EnItem ParseFormat2(string line)
        {
            // Columns are indexed by zero-based position from ParsingConfig, which by default
            // means easting in column 4 and northing in column 5. A line with fewer than six
            // columns throws IndexOutOfRangeException, which Read treats as a skipped line.
            string[] cols = line.Split(new[] { ',' });

            // The invariant culture makes a dot the decimal separator whatever the system locale
            // is. A header line or a non-numeric cell throws FormatException, and Read drops that
            // line.
            Length easting = Length.FromProjected2D(double.Parse(cols[this.parsingConfig.EastingField], CultureInfo.InvariantCulture));
            Length northing = Length.FromProjected2D(double.Parse(cols[this.parsingConfig.NorthingField], CultureInfo.InvariantCulture));
            // The heading stays Angle.Invalid unless the heading column exists and holds a value
            // from 0 to 360 inclusive. For example, "370" or "-5" leaves it invalid, while a
            // non-numeric value throws and drops the whole line.
            Angle heading = Angle.Invalid;

            if (this.parsingConfig.HeadingField.HasValue)
            {
                // A missing heading column still yields an item, unlike a missing easting or
                // northing column.
                if (cols.Length > this.parsingConfig.HeadingField.Value)
                {
                    double hdgDegrees = double.Parse(cols[this.parsingConfig.HeadingField.Value], CultureInfo.InvariantCulture);
                    if (hdgDegrees >= 0 && hdgDegrees <= 360)
                    {
                        heading = Angle.FromDegrees(hdgDegrees);
                    }
                }
            }

            // The standard deviations are fixed at 1 m and the covariance at zero, so every parsed
            // item produces the same error ellipse.
            return new EnItem()
            {
                Easting = easting,
                Northing = northing,
                Heading = heading,
                StdEasting = Length.FromMetres(1.0),
                StdNorthing = Length.FromMetres(1.0),
                CovLatitudeLongitude = Area.Zero,
            };
        }

        public IEnumerable<EnItem> Read(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    EnItem csvItem = null;

                    // Any exception from parsing is swallowed and the line is skipped, so a
                    // malformed row or a header never stops the read. Items are yielded one at a
                    // time as the caller enumerates.
                    try
                    {
                        csvItem = ParseFormat2(line);
                    }
                    catch
                    {
                    }

                    if(csvItem != null)
                        yield return csvItem;
                }
            }
        }

        /// <summary>
        /// Only items at index 0, nStep, 2·nStep and so on are indexed. With the default of 500 and
        /// 1,200 items, indices 0, 500 and 1000 give three ellipses. An nStep of zero makes the
        /// modulo throw DivideByZeroException.
        /// </summary>
        public ISpatialIndex<SpatialEntity<AutoCadEntity>> ToSpatialEntities(int nStep = 500)
        {
            RBush<SpatialEntity<AutoCadEntity>> index = new RBush<SpatialEntity<AutoCadEntity>>();

            var visibleObjects = this.CsvItems
                .Where((x, i) => i % nStep == 0)
                .Select(i => new SpatialEntity<AutoCadEntity>(ToEllipseEntity(i)))
            ;
            index.BulkLoad(visibleObjects);

            // Arrows are added for the same sampled indices, but only if at least one item
            // anywhere in the list has a valid heading. Sampled items without a heading then fall
            // back to their error ellipse azimuth in ToArrowEntity.
            if (this.CsvItems.Any(s => s.Heading.IsValid))
            {
                var visibleObjects2 = this.CsvItems
                    .Where((x, i) => i % nStep == 0)
                    .Select(i => new SpatialEntity<AutoCadEntity>(ToArrowEntity(i)))
                ;
                index.BulkLoad(visibleObjects2);
            }

            return index;
        }

        public IList<Point> ToMapPolylinePoints(int nStep = 500)
        {
            return new List<Point>(this.CsvItems
                    .Where((x, i) => i % nStep == 0)
                    .Select(i =>
                    {
                        var pos = new Projected2D(i.Easting, i.Northing);
                        // The northing is negated, which flips the Y axis relative to the northing
                        // direction; the easting is used unchanged.
                        return new Point(pos.Easting.Projected2DValue, -pos.Northing.Projected2DValue);
                    })
                );
        }

        static private EllipseEntity ToEllipseEntity(EnItem item)
        {
            var errorEllipse = item.ToErrorEllipse();
            var pos = new Projected2D(item.Easting, item.Northing);
            // Both semi-axes are multiplied by 5 for display, while the centre position is not
            // scaled.
            var scale = 5.0;
            return EllipseEntity.Create(
                pos.Easting.Projected2DValue,
                pos.Northing.Projected2DValue,
                errorEllipse.SemiMajorAxis.Projected2DValue * scale,
                errorEllipse.SemiMinorAxis.Projected2DValue * scale,
                errorEllipse.Azimuth.DecimalDegrees);
        }
        static private EllipseEntity ToArrowEntity(EnItem item)
        {
            var errorEllipse = item.ToErrorEllipse();
            var pos = new Projected2D(item.Easting, item.Northing);

            var hdg = item.Heading.IsValid ? item.Heading : errorEllipse.Azimuth;
            // The heading is turned into π/2 minus its value in radians. A heading of 90° gives
            // π/2 − π/2 = 0, and a heading of 0° gives π/2.
            double angleRad = Math.PI / 2.0 - hdg.Radians;

            var scale = 5.0;

            // The arrow is an elongated ellipse of 25 by 5 units (5 and 1 times the scale of 5),
            // centred on the item and rotated by angleRad.
            var arrowEntity = EllipseEntity.Create(
                pos.Easting.Projected2DValue,
                pos.Northing.Projected2DValue,
                5.0 * scale,
                1.0 * scale,
                angleRad);

            return arrowEntity;
        }

    }
}
