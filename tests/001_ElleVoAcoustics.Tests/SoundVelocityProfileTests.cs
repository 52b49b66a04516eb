/*
 * Checks several things about sound velocity profiles: the XML round trip of SoundVelocityProfile,
 * its two-depth averaging, the binning service (reached by reflection), default-velocity
 * publication by SoundVelocityProfileService, and that a failed save leaves the saved file
 * untouched. Sample gives each point a pressure in decibars numerically equal to its depth in
 * metres. That lets the same profile be binned by depth or by pressure and be expected to give the
 * same edges. Tests that change process-wide state (TZ, the current directory) restore it in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class SoundVelocityProfileTests
    {
        private static SoundVelocity Sample(double depth, double velocity) =>
            new SoundVelocity { Depth = Length.FromMetres(depth), Velocity = Speed.FromMetersPerSecond(velocity), Pressure = Pressure.FromDecibars(depth) };

        [Fact]
        public void SavedProfileReadsBackItsTimeAndProcessingSettings()
        {
            var tz = Environment.GetEnvironmentVariable("TZ");
            // A non-UTC zone is set, and the cache is cleared so TimeZoneInfo.Local picks it up.
            // Any local-time conversion on save or load would then shift the hour and fail the
            // comparison.
            Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
            TimeZoneInfo.ClearCachedData();
            try
            {
                var profile = new SoundVelocityProfile { Time = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
                profile.ProcessingSettings.ApplyBinningOnImport = true;
                profile.Add(Sample(0, 1500));

                // The element is turned into a string and parsed again, so loading sees only the
                // written text.
                var loaded = new SoundVelocityProfile(XElement.Parse(profile.ToXElement("SoundVelocityProfile").ToString()));

                Assert.Equal(profile.Time, loaded.Time);
                // Kind is checked on its own because DateTime equality compares ticks only and
                // would pass for a Local value with the same ticks.
                Assert.Equal(DateTimeKind.Utc, loaded.Time.Kind);
                Assert.True(loaded.ProcessingSettings.ApplyBinningOnImport);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void TwoDepthQueryEndingOnASampleUsesThatSample()
        {
            var profile = new SoundVelocityProfile { Sample(0, 1500), Sample(10, 1510), Sample(20, 1540), Sample(30, 1530) };

            // Worked: the expected 1522.5 is the plain mean of the two end velocities, (1505 +
            // 1540) / 2. A depth-weighted mean over 5 to 20 m would give about 1519.2, and the 30
            // m sample must not be used.
            var average = profile.GetSoundVelocity(Length.FromMetres(5), Length.FromMetres(20)).Item1;

            // 1505 m/s at 5 m and the 20 m sample's own 1540 m/s.
            Assert.Equal(1522.5, average.MetresPerSecond, 9);
        }

        [Fact]
        public void BinningKeepsTheDeepestRecordOnABinEdge()
        {
            // The service is looked up by name in the models assembly. Its two ApplyBinning
            // overloads are told apart by their second parameter type and invoked statically with
            // a null target.
            var binning = typeof(SoundVelocityProfile).Assembly.GetType("ElleVo.Acoustics.Models.SoundVelocityBinningService");
            var byDepth = binning.GetMethod("ApplyBinning", new[] { typeof(SoundVelocityProfile), typeof(Length) });
            var byPressure = binning.GetMethod("ApplyBinning", new[] { typeof(SoundVelocityProfile), typeof(Pressure) });
            var profile = new SoundVelocityProfile { Sample(0.2, 1500), Sample(1.1, 1502), Sample(2.5, 1510) };

            var depthBinned = (SoundVelocityProfile)byDepth.Invoke(null, new object[] { profile, Length.FromMetres(1) });
            var pressureBinned = (SoundVelocityProfile)byPressure.Invoke(null, new object[] { profile, Pressure.FromDecibars(1) });

            // Depths are rounded to 6 places to drop floating-point noise. With 1 m bins, 0.2
            // falls to 0 and 1.1 to 1, while 2.5, on the edge between 2 and 3, is expected in the
            // 3 m bin with its own 1510 m/s.
            Assert.Equal(new[] { 0.0, 1.0, 3.0 }, depthBinned.Select(s => Math.Round(s.Depth.Metres, 6)));
            Assert.Equal(1510, depthBinned.Last().Velocity.MetresPerSecond, 9);
            Assert.Equal(new[] { 0.0, 1.0, 3.0 }, pressureBinned.Select(s => Math.Round(s.Pressure.Decibars, 6)));
            Assert.Equal(1510, pressureBinned.Last().Velocity.MetresPerSecond, 9);
        }

        [Fact]
        public void SwitchingBackToDefaultPublishesTheConfiguredDefault()
        {
            var service = new SoundVelocityProfileService();
            // The source is first switched to RealTime so that going back to Default is a real
            // change. The handler is attached afterwards so only that switch is captured, and
            // published starts as Invalid so a missing event fails.
            service.DefaultSoundVelocity = Speed.FromMetersPerSecond(1480);
            service.SelectedGlobalSoundVelocitySource = SoundVelocitySourceOptions.RealTime;
            Speed published = Speed.Invalid;
            service.GlobalSoundVelocityUpdated += (s, e) => published = e.Value;

            service.SelectedGlobalSoundVelocitySource = SoundVelocitySourceOptions.Default;

            Assert.Equal(1480, published.MetresPerSecond, 9);
        }

        [Fact]
        public void SaveThatFails_KeepsTheSavedFile()
        {
            // The service saves to a path relative to the current directory.
            var cwd = Environment.CurrentDirectory;
            // A unique temporary folder becomes the current directory, so the relative save path
            // stays inside it; the folder is deleted with its contents afterwards.
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            try
            {
                var path = Path.Combine("Shared\\Working", "OldVelocityProfile.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // This content stands for the last good save, which must survive the failed one.
                File.WriteAllText(path, "<SoundVelocityProfiles />");
                var service = new SoundVelocityProfileService();
                // A control character cannot be written to XML, so writing the document fails.
                service.SoundVelocityProfiles.Add(new SoundVelocityProfile { Name = "SVP\u0001" });

                // ThrowsAny also accepts subclasses of ArgumentException.
                Assert.ThrowsAny<ArgumentException>(() => service.Save());
                Assert.Equal("<SoundVelocityProfiles />", File.ReadAllText(path));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Directory.Delete(dir, true);
            }
        }
    }
}
