/*
 * Holds the settings of a USBL calibration session, and DbCalibration creates the on-demand
 * database that stores one. UsblCalibrationConfiguration round-trips only the database name and
 * id, the logging interval and the number of fixes through XML. Name, description,
 * CreateNewDatabase, StartLoggingOnExit and the five data sources stay in memory only.
 * DbCalibration builds the physical database name from the project name and the requested name, in
 * sync and async forms.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.PositionAverage.Models;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;

namespace ElleVo.UsblCal.Models
{
    public class UsblCalibrationConfiguration
    {
        #region Constructors

        public UsblCalibrationConfiguration()
        {
            Name = "Enter calibration name";
            Description = string.Empty;
            DatabaseName = string.Empty;
            DatabaseId = 0;
            CreateNewDatabase = false;
            // Logging starts from the PositionFixControl defaults, the same values FromXElement
            // falls back to when its attributes are missing.
            LoggingInterval = PositionFixControl.DefaultLoggingInterval;
            NumberOfFixesToLog = PositionFixControl.DefaultNumberOfFixesToLog;
            StartLoggingOnExit = false;
        }

        #endregion

        #region Properties

        public XElement ToXElement(XName name)
        {
            // The interval is stored as ticks, so one second becomes 10000000, and FromXElement
            // rebuilds it with the TimeSpan ticks constructor. The Version attribute is written
            // but not read back.
            return new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("DatabaseName", DatabaseName),
                new XAttribute("DatabaseId", DatabaseId),
                new XAttribute("TimeInterval", LoggingInterval.Ticks),
                new XAttribute("NumberOfFixesToLog", NumberOfFixesToLog));
        }

        public void FromXElement(XElement xElement)
        {
            // A null element leaves every property unchanged.
            if (xElement == null)
                return;
            DatabaseName = xElement.GetAttributeValue("DatabaseName", string.Empty);
            DatabaseId = xElement.GetAttributeValue("DatabaseId", 0);
            LoggingInterval = new TimeSpan(xElement.GetAttributeValue("TimeInterval", PositionFixControl.DefaultLoggingInterval.Ticks));
            NumberOfFixesToLog = xElement.GetAttributeValue("NumberOfFixesToLog", PositionFixControl.DefaultNumberOfFixesToLog);
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string DatabaseName { get; set; }
        public int DatabaseId { get; set; }
        public bool CreateNewDatabase { get; set; }

        public TimeSpan LoggingInterval { get; set; }
        public int NumberOfFixesToLog { get; set; }

        public bool StartLoggingOnExit { get; set; }

        public DataSource PositionDataSource { get; set; }

        public DataSource ElevationDataSource { get; set; }

        public DataSource HeadingDataSource { get; set; }

        public DataSource AttitudeDataSource { get; set; }

        public DataSource UsblDataSource { get; set; }

        #endregion
    }

    public class DbCalibration : IHaveDatabaseId
    {
        #region Static Database methods

        public static string DatabaseTypeName => "USBLCal";

        public static OnDemandDatabase CreateDatabase(IOnDemandDatabaseService databaseService, string databaseName, string databaseDescription)
        {
            // For project P and name " Cal A " this gives "P-Cal A" before EnsureValidDbName
            // adjusts it, while the untrimmed name is still passed as the display name. A null
            // databaseName throws at Trim.
            var mdbName = $"{Common.Config.ProjectName}-{databaseName.Trim()}";
            mdbName = Common.Sql.SqlHelpers.EnsureValidDbName(mdbName);
            var db = databaseService.CreateOnDemandDatabase(databaseName, databaseDescription, mdbName);
            return db;
        }

        public static async System.Threading.Tasks.Task<OnDemandDatabase> CreateDatabaseAsync(IOnDemandDatabaseService databaseService, string databaseName, string databaseDescription)
        {
            // Uses the same naming as CreateDatabase, with the creation call awaited.
            var mdbName = $"{Common.Config.ProjectName}-{databaseName.Trim()}";
            mdbName = Common.Sql.SqlHelpers.EnsureValidDbName(mdbName);
            var db = await databaseService.CreateOnDemandDatabaseAsync(databaseName, databaseDescription, mdbName);
            return db;
        }

        #endregion

        #region IHaveDatabaseId Implementation

        /// <inheritdoc />
        public int DatabaseId { get; set; }

        #endregion
    }
}
