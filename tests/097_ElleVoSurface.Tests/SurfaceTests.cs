/*
 * Checks contour building on small in-memory grids, three tide file importers, and a DTM
 * provider's load events. Each grid reaches Contour.CreateContours through an IDtm made by
 * Getters, a RealProxy that answers property reads from a dictionary. The contour configuration is
 * made without running its constructor, and only the interval and grid spacing are set on it. The
 * tide tests write temporary files and delete them in finally blocks, and the culture test
 * restores the thread's culture there as well. The provider subclass throws from DTM creation,
 * because only Load and Unload are called on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Tides;
using ElleVo.Surface.SqlSurface.CommandModel;
using ElleVo.Surface.SqlSurface.Models;
using ElleVo.Surface.Tides.Importers;
using Xunit;

namespace ElleVo.Surface.Tests
{
    public class SurfaceTests
    {
        // The DTM file readers (EsriAsciiGridImporter, FileDtm) do not load under Mono: their
        // signatures name WPF's Point3D, and the elevation query needs Geodesy's EPSG database. The
        // contours are taken from a surface made in memory.
        /// <summary>
        /// An interface whose getters give the values named, for the few members that the code
        /// under test reads.
        /// </summary>
        private class Getters<T> : RealProxy
        {
            /// <summary>
            /// Values keyed by property name without the accessor prefix, for example "GridData" or
            /// "UoM".
            /// </summary>
            private readonly IDictionary<string, object> values;

            /// <summary>
            /// T is passed to RealProxy as the type that the transparent proxy presents.
            /// </summary>
            private Getters(IDictionary<string, object> values) : base(typeof(T)) { this.values = values; }

            public static T With(IDictionary<string, object> values) => (T)new Getters<T>(values).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Every call is handled as a property getter: Substring(4) drops the "get_" prefix
                // of the accessor name, and the rest is looked up in the dictionary. A member with
                // no entry there fails on that lookup.
                return new ReturnMessage(values[call.MethodName.Substring(4)], null, 0, call.LogicalCallContext, call);
            }
        }

        // The constructor also makes the WPF colours of the contour lines, which Mono cannot load.
        private static ContourConfiguration Configuration(double interval, double spacing)
        {
            // GetUninitializedObject runs no constructor and no field initialisers, so every
            // member except the two set below keeps its default value.
            var configuration = (ContourConfiguration)FormatterServices.GetUninitializedObject(typeof(ContourConfiguration));
            configuration.Interval = Length.FromMetres(interval);
            configuration.GridSpacing = Length.FromMetres(spacing);
            return configuration;
        }

        private static IDtm Slope() =>
            // 3 x 3 nodes 10 m apart from (1005, 2005); heights 1, 11, 21 m from west to east.
            Getters<IDtm>.With(new Dictionary<string, object>
            {
                ["GridData"] = new PackedGrid(0.05, 3, 3, 1005, 2005, 10, 10, row => new[] { 1.0, 11, 21 },
                    Getters<IVerticalCrs>.With(new Dictionary<string, object> { ["UoM"] = LengthUnit.Metre.GetUnit() })),
            });

        [Fact]
        public void ContoursOfASlopeRunAcrossItAtTheirHeight()
        {
            // The 5 m interval and the 10 m spacing, which matches the node spacing.
            var contours = Contour.CreateContours(Configuration(interval: 5, spacing: 10), Slope());

            // Levels 5 to 20 m: 5 m lies at x = 1009, 15 m at x = 1019; each line crosses the grid
            // from south to north.
            Assert.Equal(new[] { 5.0, 10.0, 15.0, 20.0 }, contours.Select(c => c.Item1).OrderBy(z => z));
            // Heights rise 10 m for every 10 m east, starting at 1 m at x = 1005, so 5 m lies 4 m
            // east at 1009. The three rows 10 m apart run from y = 2005 to 2025.
            var five = contours.Single(c => c.Item1 == 5).Item2;
            Assert.All(five, p => Assert.Equal(1009, p.X, 6));
            Assert.Equal(2005, five.Min(p => p.Y), 6);
            Assert.Equal(2025, five.Max(p => p.Y), 6);
            // 15 m lies 14 m east of 1005, at 1019.
            Assert.All(contours.Single(c => c.Item1 == 15).Item2, p => Assert.Equal(1019, p.X, 6));
        }

        [Fact]
        public void ALevelWithASingleSegmentKeepsItsContour()
        {
            // One cell, 2 x 2 nodes 10 m apart: 5 m along the south edge, 15 m along the north
            // edge. Levels 5 and 15 are one edge segment each; 10 m crosses the cell.
            var cell = Getters<IDtm>.With(new Dictionary<string, object>
            {
                ["GridData"] = new PackedGrid(0.05, 2, 2, 1005, 2005, 10, 10, row => row == 0 ? new[] { 5.0, 5 } : new[] { 15.0, 15 },
                    Getters<IVerticalCrs>.With(new Dictionary<string, object> { ["UoM"] = LengthUnit.Metre.GetUnit() })),
            });

            var contours = Contour.CreateContours(Configuration(interval: 5, spacing: 10), cell);

            // Levels equal to the lowest and highest node heights still give a contour.
            Assert.Equal(new[] { 5.0, 10.0, 15.0 }, contours.Select(c => c.Item1).OrderBy(z => z));
            // The 5 m contour lies along the south row, at y = 2005.
            Assert.All(contours.Single(c => c.Item1 == 5).Item2, p => Assert.Equal(2005, p.Y, 6));
        }

        [Fact]
        public void ContourSpacingBelowHalfACellGivesNoContours()
        {
            // A 4 m spacing on nodes 10 m apart gives null, not an empty list.
            Assert.Null(Contour.CreateContours(Configuration(interval: 5, spacing: 4), Slope()));
        }

        [Fact]
        public void TideTableIsReadAndInterpolatedInTime()
        {
            var file = Path.GetTempFileName();
            try
            {
                // HH,mm,DD,MM,YYYY,V; the unreadable line is skipped.
                File.WriteAllText(file, "10,00,01,03,2024,1.0\nnot a tide\n11,00,01,03,2024,2.0\n12,00,01,03,2024,1.5\n");
                var records = new CSVHHmmDDMMYYYVTideImporter().LoadTides(file);
                var station = new TideStation { Name = "Harbour" };
                station.TideRecords.AddRange(records);

                // Three records: the unreadable line is dropped and the load does not fail.
                Assert.Equal(3, records.Count);
                var t = new DateTime(2024, 3, 1, 10, 30, 0, DateTimeKind.Utc);
                // 10:30 is halfway between 1.0 m at 10:00 and 2.0 m at 11:00, giving 1.5 m; 11:30
                // is halfway between 2.0 m and 1.5 m, giving 1.75 m.
                Assert.Equal(1.5, station.FindTide(t, TimeSearchMethod.Linear).Metres, 6);
                Assert.Equal(1.75, station.FindTide(t.AddHours(1), TimeSearchMethod.Linear).Metres, 6);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TideHeightsWithADecimalPointAreReadAlikeUnderACommaCulture()
        {
            var file = Path.GetTempFileName();
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE the comma is the decimal separator; each of the three formats below
                // is written with a point and must still read as 1.25.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                // The same file is rewritten for each importer: comma-separated, space-separated,
                // and tab-separated with a weekday column.
                File.WriteAllText(file, "10,00,01,03,2024,1.25\n");
                Assert.Equal(1.25, new CSVHHmmDDMMYYYVTideImporter().LoadTides(file).Single().TideInMeters, 6);
                File.WriteAllText(file, "2024-03-01 10:00:00 1.25\n");
                Assert.Equal(1.25, new LanrizaTideImporter().LoadTides(file).Single().TideInMeters, 6);
                File.WriteAllText(file, "2024/03/01\tFri\t10:00\t1.25\n");
                Assert.Equal(1.25, new NoaaTideImporter().LoadTides(file).Single().TideInMeters, 6);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(file);
            }
        }

        private class Provider : DtmProviderBase<DtmBase>
        {
            public Provider(DtmProvider service) : base(service, service) { }

            /// <summary>
            /// Creation throws, which does no harm here, because the test calls only Load and
            /// Unload.
            /// </summary>
            public override Task<DtmBase> CreateDtmAsync(DtmCreationSpec spec, IProgress<string> progress, CancellationToken cancellationToken) =>
                throw new NotSupportedException();
        }

        [Fact]
        public void LoadAndUnloadRaiseTheProvidersOwnEvents()
        {
            var provider = new Provider(new DtmProvider());
            var raised = new List<string>();
            provider.Loaded += (s, e) => raised.Add("Loaded");
            provider.Unloaded += (s, e) => raised.Add("Unloaded");

            provider.Load();
            provider.Unload();

            // Each event must be raised once, in this order, on the provider's own Loaded and
            // Unloaded events.
            Assert.Equal(new[] { "Loaded", "Unloaded" }, raised);
        }
    }
}
