using System;
using System.IO;
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.ViewModels;
using Xunit;

namespace ElleVo.Geodetics.Tests
{
    /// <summary>
    /// The shipped EPSG database (EPSG-v9_9.sdf beside the tests), opened through EPSGContextFactory and the SQL
    /// Server Compact stand-in, with the queries that build the default geodesy (GeodesyModel.Default()). Where a
    /// step passes through Ellipsoid (it names Matrix3D and does not load under Mono), its query is run as written
    /// here.
    /// </summary>
    public class EpsgDatabaseTests
    {
        // CoordinateReferenceSystem.Create's, DatumFactory's and Ellipsoid.Create's queries for WGS 84, then the
        // UTM zone 16N conversion through CoordinateOperation.Create.
        [Fact]
        public void HorizontalDefaultsHoldWgs84AndUtmZone16N()
        {
            using (var db = EPSGContextFactory.EpsgContext())
            {
                var wgs84 = db.epsg_coordinatereferencesystems.FirstOrDefault(c => c.coord_ref_sys_code == 4326);
                Assert.Equal("geographic 2D", wgs84.coord_ref_sys_kind);
                var datumCode = (int)wgs84.datum_code;
                var datum = db.epsg_datums.First(i => i.datum_code == datumCode);
                Assert.Equal(DatumType.Geodetic, datum.DatumType);
                var ellipsoidCode = datum.ellipsoid_code.Value;
                var ellipsoid = db.epsg_ellipsoids.First(i => i.ellipsoid_code == ellipsoidCode);
                Assert.Equal(6378137.0, ellipsoid.semi_major_axis);
                Assert.Equal(298.257223563, ellipsoid.inv_flattening);
                Assert.Equal(0.0, PrimeMeridian.Create(datum.prime_meridian_code.Value).LongitudeValue);

                var utm = db.epsg_coordinatereferencesystems.FirstOrDefault(c => c.coord_ref_sys_code == 32616);
                Assert.Equal("projected", utm.coord_ref_sys_kind);
                Assert.Equal(4326, utm.source_geogcrs_code);
                Assert.Equal(new[] { "E", "N" }, CoordinateSystem.Create((int)utm.coord_sys_code).CoordAxisList.Select(a => a.CoordAxisAbbreviation));

                var conversion = CoordinateOperation.Create((int)utm.projection_conv_code);
                Assert.Equal(9807, conversion.coord_op_method_code);  // Transverse Mercator
                double Value(int parameterCode) => conversion.ParameterList.Single(p => p.parameter_code == parameterCode).parameter_value.Value;
                Assert.Equal(-87.0, Value(8802));     // longitude of natural origin
                Assert.Equal(0.9996, Value(8805));    // scale factor
                Assert.Equal(500000.0, Value(8806));  // false easting
            }
        }

        // VerticalCrs loads under Mono: its datum is vertical, so DatumFactory does not reach Ellipsoid.
        [Theory]
        [InlineData(5714, "MSL height")]
        [InlineData(5715, "MSL depth")]
        public void VerticalDefaultsAreVerticalSystemsInMetres(int code, string name)
        {
            var crs = new VerticalCrs(code);
            Assert.Equal(name, crs.CrsName);
            Assert.Equal("vertical", crs.CrsKind);
            Assert.NotNull(crs.VerticalDatum);
            Assert.Equal((int)LengthUnit.Metre, crs.UoM.Code);
        }

        // SearchCrsViewModel.SeachByEPSGName's query (its selection builds the CRS through Ellipsoid).
        [Theory]
        [InlineData("wgs 8", 4326)]
        [InlineData("zone 16", 32616)]
        public void SearchByPartOfTheNameFindsTheSystem(string searchPattern, int code)
        {
            using (var epsgContext = EPSGContextFactory.EpsgContext())
            {
                var words = searchPattern.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(w => w.ToUpper());
                var kinds = new[] { "projected", "geographic 2D" };

                var query1 = epsgContext.epsg_coordinatereferencesystems
                    .Where(crs =>
                        !crs.deprecated &&
                        words.All(w => crs.coord_ref_sys_name.Replace(" ", string.Empty).ToUpper().Contains(w)) &&
                        kinds.Any(k => crs.coord_ref_sys_kind == k))
                    .Select(crs => new CrsSummary() { Name = crs.coord_ref_sys_name, Code = crs.coord_ref_sys_code });
                var query2 =
                    (from crs in epsgContext.epsg_coordinatereferencesystems
                     join alias in epsgContext.epsg_aliases on crs.coord_ref_sys_code equals alias.object_code
                     where alias.object_table_name == "epsg_coordinatereferencesystem"
                           && !crs.deprecated && words.Any()
                           && words.All(w => alias.alias.Replace(" ", string.Empty).ToUpper().Contains(w))
                           && kinds.Any(k => crs.coord_ref_sys_kind == k)
                     orderby crs.coord_ref_sys_name
                     select new CrsSummary { Name = alias.alias, Code = crs.coord_ref_sys_code });

                Assert.Contains(query1.Union(query2).ToList(), s => s.Code == code);
            }
        }

        [Fact]
        public void MissingDatabaseIsReported()
        {
            // epsgDbFileName is not set, so the default name is looked up from an empty folder.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var current = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                var e = Assert.Throws<ArgumentException>(() => EPSGContextFactory.EpsgContext());
                Assert.Equal("Unable to locate EPSG database EPSG-v9_9.sdf", e.Message);
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Directory.Delete(folder);
            }
        }
    }
}
