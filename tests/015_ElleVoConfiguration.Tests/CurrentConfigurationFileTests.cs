/*
 * Checks that CurrentConfiguration writes and reads its preferences and project settings as XML
 * files, including files in older layouts and a malformed file. Most tests save with one instance
 * and load with a new one, so the checked values must come from the file rather than from memory.
 * The working directory is process-wide state: the constructor switches it into a new temporary
 * folder, and Dispose switches it back before deleting that folder.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Configuration.Tests
{
    /// <summary>
    /// CurrentConfiguration reads Project.xml and Preferences.xml from the working directory, so
    /// each test runs in a fresh temporary folder.
    /// </summary>
    public class CurrentConfigurationFileTests : IDisposable
    {
        private readonly string folder;
        /// <summary>
        /// Kept so that Dispose can return the process to the directory it was in before the test.
        /// </summary>
        private readonly string previousDirectory;

        public CurrentConfigurationFileTests()
        {
            // A GUID suffix gives each test its own folder, so no test reads another test's
            // Preferences.xml or Project.xml.
            folder = Path.Combine(Path.GetTempPath(), "h22-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            previousDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            // Restoring the directory first means the folder is no longer the current directory
            // when it is deleted.
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The module's constructor is private; MEF creates it the same way.
        /// </summary>
        private static CurrentConfiguration NewConfiguration()
        {
            // The true argument lets Activator call the non-public parameterless constructor.
            return (CurrentConfiguration)Activator.CreateInstance(typeof(CurrentConfiguration), true);
        }

        [Fact]
        public void PreferencesSavedAndLoadedKeepTheirValues()
        {
            var saved = NewConfiguration().Preferences;
            saved.DistanceUoM = LengthUnit.Foot;
            saved.WaypointDistanceUoM = LengthUnit.NauticalMile;
            saved.DisplayElevationUoM = LengthUnit.UsSurveyFoot;
            saved.SpeedUoM = SpeedUnit.KNOT;
            saved.SoundVelocityUoM = SpeedUnit.FTPS;
            saved.TimeDisplayFormat = "HH:mm";
            saved.DateDisplayFormat = "dd/MM/yyyy";
            saved.DateTimeKindDisplay = DateTimeKind.Local;
            saved.ForceUoM = ForceUnit.LBF;
            saved.TorqueUnit = TorqueUnit.ftlbf;
            saved.PressureToDepthMethod = PressureToDepthMethod.Density;
            saved.GravityEquation = GravityEquation.WGS84;
            saved.ApplyAtmosphericPressure = false;
            saved.PressureUoM = PressureUnit.BAR;
            saved.DensityUoM = DensityUnit.GCM3;
            saved.LinearAccelerationUoM = LinearAccelerationUnit.CM_PER_S2;
            saved.AngularVelocityUoM = AngularVelocityUnit.DEG_PER_S;
            saved.AngularAccelerationUoM = AngularAccelerationUnit.DEG_PER_S2;
            saved.TemperatureUoM = TemperatureUnit.DEGF;
            saved.ConductivityUoM = ConductivityUnit.MSM;
            // SavePreferences is static and takes the object, so saving does not depend on the
            // instance that produced it.
            CurrentConfiguration.SavePreferences(saved);

            // This new instance has not seen the values set above, so the asserts passing shows
            // that the values came from Preferences.xml.
            var configuration = NewConfiguration();
            configuration.LoadPreferences();
            var loaded = configuration.Preferences;

            Assert.Equal(LengthUnit.Foot, loaded.DistanceUoM);
            Assert.Equal(LengthUnit.NauticalMile, loaded.WaypointDistanceUoM);
            Assert.Equal(LengthUnit.UsSurveyFoot, loaded.DisplayElevationUoM);
            Assert.Equal(SpeedUnit.KNOT, loaded.SpeedUoM);
            Assert.Equal(SpeedUnit.FTPS, loaded.SoundVelocityUoM);
            Assert.Equal("HH:mm", loaded.TimeDisplayFormat);
            Assert.Equal("dd/MM/yyyy", loaded.DateDisplayFormat);
            Assert.Equal(DateTimeKind.Local, loaded.DateTimeKindDisplay);
            Assert.Equal(ForceUnit.LBF, loaded.ForceUoM);
            Assert.Equal(TorqueUnit.ftlbf, loaded.TorqueUnit);
            Assert.Equal(PressureToDepthMethod.Density, loaded.PressureToDepthMethod);
            Assert.Equal(GravityEquation.WGS84, loaded.GravityEquation);
            Assert.False(loaded.ApplyAtmosphericPressure);
            Assert.Equal(PressureUnit.BAR, loaded.PressureUoM);
            Assert.Equal(DensityUnit.GCM3, loaded.DensityUoM);
            Assert.Equal(LinearAccelerationUnit.CM_PER_S2, loaded.LinearAccelerationUoM);
            Assert.Equal(AngularVelocityUnit.DEG_PER_S, loaded.AngularVelocityUoM);
            Assert.Equal(AngularAccelerationUnit.DEG_PER_S2, loaded.AngularAccelerationUoM);
            Assert.Equal(TemperatureUnit.DEGF, loaded.TemperatureUoM);
            Assert.Equal(ConductivityUnit.MSM, loaded.ConductivityUoM);
        }

        /// <summary>
        /// Older files hold EPSG unit codes (9002 international foot, 9030 nautical mile); a code
        /// overrides a unit name given beside it.
        /// </summary>
        [Fact]
        public void PreferencesFromOlderFileTakeTheEpsgUnitCodes()
        {
            // Writes the file straight into the working directory, the relative path the loader
            // reads. DistanceUoM names Metre, but the code 9002 must take precedence and give
            // Foot.
            new XDocument(new XElement("Preferences",
                new XElement("DistanceUoM", "Metre"),
                new XElement("DistanceUoMCode", 9002),
                new XElement("WaypointDistanceUoMCode", 9030))).Save("Preferences.xml");

            var configuration = NewConfiguration();
            configuration.LoadPreferences();

            Assert.Equal(LengthUnit.Foot, configuration.Preferences.DistanceUoM);
            Assert.Equal(LengthUnit.NauticalMile, configuration.Preferences.WaypointDistanceUoM);
        }

        [Fact]
        public void BrokenPreferencesFileGivesDefaultsNotTheEarlierValues()
        {
            // One instance is loaded twice, so the last assertion shows that a failed load
            // replaces the earlier Foot instead of keeping it.
            var configuration = NewConfiguration();
            File.WriteAllText("Preferences.xml", "<Preferences><DistanceUoM>Foot</DistanceUoM></Preferences>");
            configuration.LoadPreferences();
            Assert.Equal(LengthUnit.Foot, configuration.Preferences.DistanceUoM);

            // The truncated closing tag makes the XML malformed.
            File.WriteAllText("Preferences.xml", "<Preferences><DistanceUoM>Foot</Distance");
            configuration.LoadPreferences();

            Assert.Equal(LengthUnit.Metre, configuration.Preferences.DistanceUoM);
        }

        [Fact]
        public void ProjectConfigurationSavedAndLoadedIsEqualAndNamedByTheCaller()
        {
            // Uses distinct values, including a date with a time of day, two country codes and
            // fractional coordinates, so the round trip covers dates, arrays and doubles.
            var saved = new ProjectConfiguration
            {
                ProjectId = "P-17",
                ProjectName = "Harbour survey",
                StartDate = new DateTime(2023, 4, 5, 6, 7, 8),
                EndDate = new DateTime(2023, 5, 6),
                SurveyGeneralType = "Hydrographic",
                SurveyLayoutDescription = "Main lines 50 m apart",
                SurveyLocation = "Outer harbour",
                NumericCountryCodes = new[] { 578, 826 },
                WesternMostLongitude = 4.5,
                EasternMostLongitude = 5.25,
                SouthernMostLatitude = 59.75,
                NorthernMostLatitude = 60.5,
                ClientName = "Port authority",
                PositioningContractor = "Positioning Ltd",
                GeophysicalContractor = "Geo Ltd",
                PositionProcessingContractor = "Processing Ltd",
                CreatedBy = "AB",
                CheckedBy = "CD",
                ApprovedBy = "EF",
                VesselName = "Survey One",
                CompanyLogoPath = @"logos\company.png",
            };
            // Saved through one instance and loaded through another, so the comparison depends
            // only on Project.xml.
            NewConfiguration().UpdateProjectConfiguration(saved);

            var configuration = NewConfiguration();
            // The name passed here replaces the stored project name. The second argument is not
            // checked by this test.
            configuration.LoadProjectConfig("Renamed project", "Station");
            var loaded = configuration.ProjectConfiguration;

            Assert.Equal("Renamed project", loaded.ProjectName);
            // Copying the saved name back lets Equals compare the other fields without failing on
            // the deliberate rename.
            loaded.ProjectName = saved.ProjectName;
            Assert.True(saved.Equals(loaded));
        }

        [Fact]
        public void ProjectConfigurationFromOlderFileReadsTheOlderElementNames()
        {
            // The older layout uses a Config root with the names Number, Date, Category,
            // Description, Location, Client and SurveyContractor. The asserts below map these to
            // ProjectId, StartDate, SurveyGeneralType, SurveyLayoutDescription, SurveyLocation,
            // ClientName and PositioningContractor.
            new XDocument(new XElement("Config",
                new XElement("ProjectConfiguration",
                    new XElement("Number", "N-1"),
                    new XElement("Date", "2019-02-03T04:05:06"),
                    new XElement("Category", "Pipeline"),
                    new XElement("Description", "Route survey"),
                    new XElement("Location", "North Sea"),
                    new XElement("Client", "Operator"),
                    new XElement("SurveyContractor", "Contractor")))).Save("Project.xml");

            var configuration = NewConfiguration();
            configuration.LoadProjectConfig("Old project", "Station");
            var loaded = configuration.ProjectConfiguration;

            Assert.Equal("N-1", loaded.ProjectId);
            // The text has no offset, and DateTime equality compares ticks only, so the kind of
            // the parsed value does not affect this check.
            Assert.Equal(new DateTime(2019, 2, 3, 4, 5, 6), loaded.StartDate);
            Assert.Equal("Pipeline", loaded.SurveyGeneralType);
            Assert.Equal("Route survey", loaded.SurveyLayoutDescription);
            Assert.Equal("North Sea", loaded.SurveyLocation);
            Assert.Equal("Operator", loaded.ClientName);
            Assert.Equal("Contractor", loaded.PositioningContractor);
        }
    }
}
