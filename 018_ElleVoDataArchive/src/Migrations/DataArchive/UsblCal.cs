/*
 * Creates the tables for USBL calibration records and per-observation extra data, and drops them
 * again on rollback. Up builds six tables: UsblCalibrations is the parent, and three child tables
 * point at it through UsblCalibrationId. CalSessions hangs off CalStations, and UsblObsExes hangs
 * off the UsblObs table. Down removes the foreign keys first, then the indexes, and then the
 * tables, so that no table is dropped while a constraint still refers to it.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UsblCal : DbMigration
    {
        /// <summary>
        /// Each table gets an identity Id as its primary key. Each foreign key column also gets its
        /// own index, so lookups and joins from the parent row don't scan the child table.
        /// </summary>
        public override void Up()
        {
            // PositionEast and PositionNorth are stored here as strings, while CalStations stores
            // the same names as doubles. Conversions between the two tables have to parse the
            // text. Deleting a calibration also deletes its beacon references, because the key is
            // declared with cascadeDelete true.
            CreateTable(
                "dbo.CalBeaconReferences",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        FourDSN = c.Int(nullable: false),
                        BeaconId = c.Int(nullable: false),
                        PositionEast = c.String(),
                        PositionNorth = c.String(),
                        OriginalValuesSet = c.Boolean(nullable: false),
                        PositionEastJD = c.Double(nullable: false),
                        PositionEastYorkLine = c.Double(nullable: false),
                        PositionEastYorkPoint = c.Double(nullable: false),
                        PositionEastYorkPoly = c.Double(nullable: false),
                        PositionNorthJD = c.Double(nullable: false),
                        PositionNorthYorkLine = c.Double(nullable: false),
                        PositionNorthYorkPoint = c.Double(nullable: false),
                        PositionNorthYorkPoly = c.Double(nullable: false),
                        ReferenceSystem = c.String(),
                        UsblCalibrationId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.UsblCalibrations", t => t.UsblCalibrationId, cascadeDelete: true)
                .Index(t => t.UsblCalibrationId);
            
            // Every non-string column is NOT NULL, so inserts must supply every flag and number.
            // The four Guid columns (Operator, DataOwner, DataCollector and DataProcessor) have no
            // foreign keys here, so the database does not check their values.
            CreateTable(
                "dbo.UsblCalibrations",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CalibrationId = c.String(),
                        Description = c.String(),
                        UseAllStations = c.Boolean(nullable: false),
                        StartDayOffset = c.Int(nullable: false),
                        CalibrationName = c.String(),
                        StatEdSea = c.Boolean(nullable: false),
                        StatWrkInc = c.Boolean(nullable: false),
                        EdSea = c.Double(nullable: false),
                        FileSuffix = c.Int(nullable: false),
                        IgnoreProcResults = c.Boolean(nullable: false),
                        IgnoreWorkingResults = c.Boolean(nullable: false),
                        IgnoreXCorr = c.Boolean(nullable: false),
                        InputWssResults = c.Boolean(nullable: false),
                        MinGdop = c.Double(nullable: false),
                        MinRmsSkip = c.Double(nullable: false),
                        Nudge = c.Double(nullable: false),
                        NudgeE = c.Double(nullable: false),
                        NudgeN = c.Double(nullable: false),
                        NudgeV = c.Double(nullable: false),
                        NumberOfIterations = c.Double(nullable: false),
                        ResidualThreshold = c.Double(nullable: false),
                        StartDate = c.DateTime(nullable: false, precision: 0),
                        EndDate = c.DateTime(nullable: false, precision: 0),
                        MultipleSessionsPerDay = c.Boolean(nullable: false),
                        Operator = c.Guid(nullable: false),
                        DataOwner = c.Guid(nullable: false),
                        DataCollector = c.Guid(nullable: false),
                        DataProcessor = c.Guid(nullable: false),
                        XCorr = c.String(),
                        InsStabilityType = c.String(),
                        CoordinateSystem = c.String(),
                        IdentityResidualType = c.String(),
                    })
                .PrimaryKey(t => t.Id);
            
            // There is no unique constraint on UsblCalibrationId, so one calibration can own any
            // number of reference system rows. They are removed with their calibration through the
            // cascade.
            CreateTable(
                "dbo.UsblCalReferenceSystems",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ExSeaLevel = c.Double(nullable: false),
                        Water = c.Double(nullable: false),
                        WaterSal = c.Double(nullable: false),
                        Unique = c.Guid(nullable: false),
                        UsblCalibrationId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.UsblCalibrations", t => t.UsblCalibrationId, cascadeDelete: true)
                .Index(t => t.UsblCalibrationId);
            
            // ReferenceSystem_Id is a required int, but no foreign key or index is declared on it.
            // Nothing in the database checks its value.
            CreateTable(
                "dbo.CalStations",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        StationId = c.Int(nullable: false),
                        StationName = c.String(),
                        OriginalValuesSet = c.Boolean(nullable: false),
                        PositionEast = c.Double(nullable: false),
                        PositionEastYorkLine = c.Double(nullable: false),
                        PositionEastYorkPoint = c.Double(nullable: false),
                        PositionEastYorkPoly = c.Double(nullable: false),
                        PositionNorth = c.Double(nullable: false),
                        PositionNorthYorkLine = c.Double(nullable: false),
                        PositionNorthYorkPoint = c.Double(nullable: false),
                        PositionNorthYorkPoly = c.Double(nullable: false),
                        StatStaErr = c.Int(nullable: false),
                        StdStaErr = c.Double(nullable: false),
                        ReferenceSystem_Id = c.Int(nullable: false),
                        UsblCalibrationId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.UsblCalibrations", t => t.UsblCalibrationId, cascadeDelete: true)
                .Index(t => t.UsblCalibrationId);
            
            // The key to CalStations is declared with cascadeDelete false, so deleting a station
            // that still has sessions is rejected. For example, deleting a calibration cascades to
            // its stations, and if one of those stations owns a session, the whole delete fails.
            // Sessions must be removed first. ParentStationId carries no constraint.
            CreateTable(
                "dbo.CalSessions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        DayNumber = c.Int(nullable: false),
                        SessionId = c.Int(nullable: false),
                        ParentStationId = c.Int(nullable: false),
                        CalStationId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.CalStations", t => t.CalStationId, cascadeDelete: false)
                .Index(t => t.CalStationId);
            
            // The key to dbo.UsblObs takes no cascadeDelete argument, which in EF6 means no
            // cascade. An observation with rows here cannot be deleted until those rows are gone.
            // Up does not create dbo.UsblObs, so that table must already exist when Up runs. Most
            // columns are declared without nullable: false and therefore accept NULL, but SNR and
            // Latency are required. Date is stored explicitly as datetime2 with 7 fractional
            // digits.
            CreateTable(
                "dbo.UsblObsExes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Date = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        IsStationary = c.Boolean(),
                        Speed = c.Double(),
                        DeltaE = c.Double(),
                        DeltaN = c.Double(),
                        SNR = c.Int(nullable: false),
                        InitializationFlag = c.Boolean(),
                        ResidualFlag = c.Boolean(),
                        ReinitializationFlag = c.Boolean(),
                        FilterRmsE = c.Double(),
                        FilterRmsN = c.Double(),
                        FilterDeltaE = c.Double(),
                        FilterDeltaN = c.Double(),
                        FilterPositionE = c.Double(),
                        FilterPositionN = c.Double(),
                        Processed = c.Boolean(),
                        Status = c.Double(),
                        Latency = c.Int(nullable: false),
                        DistanceBestResidual = c.Double(),
                        XCorrBestAltitude = c.Double(),
                        XCorrBestCorrelationProduct = c.Double(),
                        UsblObsId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.UsblObs", t => t.UsblObsId)
                .Index(t => t.UsblObsId);
            
        }
        
        /// <summary>
        /// Rolling back deletes all data in the six tables. It leaves dbo.UsblObs in place, since
        /// only the constraint pointing at it is removed.
        /// </summary>
        public override void Down()
        {
            // Every foreign key goes before any table, because SQL Server refuses to drop a table
            // that a constraint still references. This constraint is the only one that points at a
            // table Down does not drop.
            DropForeignKey("dbo.UsblObsExes", "UsblObsId", "dbo.UsblObs");
            DropForeignKey("dbo.CalBeaconReferences", "UsblCalibrationId", "dbo.UsblCalibrations");
            DropForeignKey("dbo.CalStations", "UsblCalibrationId", "dbo.UsblCalibrations");
            // This key ties CalSessions to CalStations, so it must be gone before CalStations is
            // dropped below.
            DropForeignKey("dbo.CalSessions", "CalStationId", "dbo.CalStations");
            DropForeignKey("dbo.UsblCalReferenceSystems", "UsblCalibrationId", "dbo.UsblCalibrations");
            // The indexes on the foreign key columns are dropped next, each one named by the table
            // and column that Up indexed.
            DropIndex("dbo.UsblObsExes", new[] { "UsblObsId" });
            DropIndex("dbo.CalSessions", new[] { "CalStationId" });
            DropIndex("dbo.CalStations", new[] { "UsblCalibrationId" });
            DropIndex("dbo.UsblCalReferenceSystems", new[] { "UsblCalibrationId" });
            DropIndex("dbo.CalBeaconReferences", new[] { "UsblCalibrationId" });
            // Child tables are dropped before the tables they referred to. The keys are already
            // gone, so this order is not strictly required, but it mirrors Up in reverse.
            DropTable("dbo.UsblObsExes");
            DropTable("dbo.CalSessions");
            DropTable("dbo.CalStations");
            DropTable("dbo.UsblCalReferenceSystems");
            // UsblCalibrations is dropped only after its three child tables, which all referenced
            // it.
            DropTable("dbo.UsblCalibrations");
            DropTable("dbo.CalBeaconReferences");
        }
    }
}
