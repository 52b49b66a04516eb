using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElleVo.AdcpProfiler.Models;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.AdcpProfiler.Tests
{
    public class ProfileTests
    {
        private static readonly DateTime T0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        static ProfileTests()
        {
            // The settings make their data folders under the project folder.
            Config.SetStationName("Test");
            Config.SetRootProjectFolder(Path.Combine(Path.GetTempPath(), "AdcpProfilerTests"), "Test");
        }

        private static ProfilerSettings Settings()
        {
            var settings = new ProfilerSettings { CorrectForVesselSpeed = false };
            settings.BinControlSettings.Mode = BinControlMode.SizeBased;
            settings.BinControlSettings.BinSize = Length.FromMetres(10);
            return settings;
        }

        // Earth coordinates: Vel1 is east, Vel2 north; correlation and echo above the limits (50).
        private static DepthCell Cell(float offset, float east, float north, byte correlation = 100) =>
            new DepthCell { DepthOffset = offset, Vel1 = east, Vel2 = north, CM1 = correlation, CM2 = correlation, CM3 = correlation, CM4 = correlation, EI1 = 100, EI2 = 100, EI3 = 100, EI4 = 100 };

        private static TimeTaggedAdcpProfileSection Ensemble(int second, double heading, CoordinateSystemType system, params DepthCell[] cells) =>
            new TimeTaggedAdcpProfileSection(T0.AddSeconds(second), new AdcpProfileSection
            {
                CoordinateSystem = system, Orientation = Orientation.DownFacing, Depth = 2, Heading = heading, DepthCells = cells,
            });

        private static ContinuousProcessingProfile Process(ProfilerSettings settings, params TimeTaggedAdcpProfileSection[] ensembles)
        {
            var profile = new ContinuousProcessingProfile(Guid.NewGuid(), settings);
            foreach (var ensemble in ensembles)
                profile.AddAdcpProfileSection(ensemble, new List<TimeTaggedValue>(), new List<TimeTaggedValue>(), settings);
            return profile;
        }

        [Fact]
        public void EnsemblesAreBinnedByDepthAndAveraged()
        {
            // Sensor at 2 m looking down: cells at offsets 3 and 13 lie at 5 m and 15 m, bins 0-10
            // and 10-20 m. The current at 5 m is 0.3 m/s east, 0.4 north (0.5 m/s), then 0.5 east.
            var status = Process(Settings(),
                Ensemble(0, 0, CoordinateSystemType.Earth, Cell(3, 0.3f, 0.4f), Cell(13, 0.1f, 0f)),
                Ensemble(1, 0, CoordinateSystemType.Earth, Cell(3, 0.3f, 0.4f), Cell(13, 0.5f, 0f))).GetStatus();

            Assert.Equal(2, status.Bins.Count);
            var top = status.Bins[0];
            Assert.Equal(-5, top.Elevation.Metres, 6);
            Assert.Equal(2, top.VelocityUsedCount);
            Assert.Equal(0.3, top.VelocityEastAvg.MetresPerSecond, 5);
            Assert.Equal(0.4, top.VelocityNorthAvg.MetresPerSecond, 5);
            Assert.Equal(0.5, top.GetHorizontalAvgSpeed().MetresPerSecond, 5);
            Assert.Equal(0.3, status.Bins[1].VelocityEastAvg.MetresPerSecond, 5);
            Assert.Equal(4, status.RawSamples.Count);
        }

        [Fact]
        public void ShipVelocitiesAreTurnedByTheHeading()
        {
            // Heading 90: the ship's forward (Vel2) is east, its starboard (Vel1) is south.
            var status = Process(Settings(), Ensemble(0, 90, CoordinateSystemType.Ship, Cell(3, 0.3f, 0.4f))).GetStatus();

            Assert.Equal(0.4, status.Bins[0].VelocityEastAvg.MetresPerSecond, 5);
            Assert.Equal(-0.3, status.Bins[0].VelocityNorthAvg.MetresPerSecond, 5);
        }

        [Fact]
        public void WeakCellsAndUnknownFramesAreNotAveraged()
        {
            // A cell whose correlation is below the limit is kept as rejected; a section in
            // instrument coordinates cannot be placed and is dropped whole.
            var status = Process(Settings(),
                Ensemble(0, 0, CoordinateSystemType.Earth, Cell(3, 0.3f, 0.4f), Cell(4, 5f, 5f, correlation: 10)),
                Ensemble(1, 0, CoordinateSystemType.Instrument, Cell(3, 9f, 9f))).GetStatus();

            var top = status.Bins.Single();
            Assert.Equal(1, top.VelocityUsedCount);
            Assert.Equal(0.3, top.VelocityEastAvg.MetresPerSecond, 5);
            Assert.Single(status.RawSamples);
            Assert.Equal(2, status.RejectedSamples.Count);
            Assert.Single(status.RejectedSamples, s => !s.Accepted);
        }
    }
}
