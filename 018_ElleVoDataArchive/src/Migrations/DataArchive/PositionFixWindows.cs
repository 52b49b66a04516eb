/*
 * Replaces the four per-element data source columns on PositionFixes with rows. It adds a lookup
 * table of position fix elements seeded from the DbPositionFixElement enum, an element tag on
 * PositionFixDataSources, and a PositionFixWindows table of UTC time spans per fix, element and
 * data source. Up runs in a fixed order: seed the lookup, add the tag, copy the old columns into
 * rows, add constraints, build windows from linked sessions, and only then drop the old columns.
 * Down restores the schema but not the data.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    using ElleVo.DataArchive.DataModels;
    
    public sealed partial class PositionFixWindows : DbMigration
    {
        public override void Up()
        {
            // Id starts without identity so the seed inserts below can write the enum values as
            // explicit keys.
            CreateTable(
                "dbo.PositionFixElements",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        Name = c.String(),
                        Description = c.String(),
                    })
                .PrimaryKey(t => t.Id);

            // GetNames and GetValues list members in the same order, so index i pairs a name with
            // its value; a member named Heading becomes a row with Name 'Heading', its integer
            // value as Id and a NULL Description.
            string[] names = Enum.GetNames(typeof(DbPositionFixElement));
            DbPositionFixElement[] values = (DbPositionFixElement[])Enum.GetValues(typeof(DbPositionFixElement));
            for (int i = 0; i < names.Length; i++)
            {
                Sql(string.Format("INSERT INTO dbo.PositionFixElements (Id, Name) VALUES ({0}, '{1}')", (int)values[i], names[i]));
            }

            // The identity property is set only after the enum rows are in.
            AlterColumn("dbo.PositionFixElements", "Id", c => c.Int(nullable: false, identity: true));

            // Each window ties one fix, element and data source to a UTC span; deleting a fix or
            // an element cascades to its windows.
            CreateTable(
                "dbo.PositionFixWindows",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PositionFixId = c.Int(nullable: false),
                        PositionFixElementId = c.Int(nullable: false),
                        DataSourceId = c.Guid(nullable: false),
                        UtcStartTime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        UtcEndTime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.PositionFixes", t => t.PositionFixId, cascadeDelete: true)
                .ForeignKey("dbo.PositionFixElements", t => t.PositionFixElementId, cascadeDelete: true)
                .Index(t => t.PositionFixId)
                .Index(t => t.PositionFixElementId);
            
            AddColumn("dbo.PositionFixDataSources", "PositionFixElementId", c => c.Int(nullable: false));

            // Rows that existed before this migration get the enum's zero value, 0, and the
            // foreign key added below then needs an element row with Id 0.
            Sql(string.Format("UPDATE PositionFixDataSources SET PositionFixElementId = {0}", (int)default(DbPositionFixElement)));
            // Each of these four statements turns one old column into one row per fix, tagged with
            // its element, so they must run before those columns are dropped.
            Sql(string.Format("INSERT INTO PositionFixDataSources (PositionFixId, DataSourceId, PositionFixElementId) SELECT P.ID, P.PositionDataSourceId, {0} FROM PositionFixes P", (int)DbPositionFixElement.Position));
            Sql(string.Format("INSERT INTO PositionFixDataSources (PositionFixId, DataSourceId, PositionFixElementId) SELECT P.ID, P.ElevationDataSourceId, {0} FROM PositionFixes P", (int)DbPositionFixElement.Elevation));
            Sql(string.Format("INSERT INTO PositionFixDataSources (PositionFixId, DataSourceId, PositionFixElementId) SELECT P.ID, P.HeadingDataSourceId, {0} FROM PositionFixes P", (int)DbPositionFixElement.Heading));
            Sql(string.Format("INSERT INTO PositionFixDataSources (PositionFixId, DataSourceId, PositionFixElementId) SELECT P.ID, P.AttitudeDataSourceId, {0} FROM PositionFixes P", (int)DbPositionFixElement.Attitude));

            CreateIndex("dbo.PositionFixDataSources", "PositionFixElementId");
            // The index and key come after the copies, so every copied tag must match a seeded
            // element.
            AddForeignKey("dbo.PositionFixDataSources", "PositionFixElementId", "dbo.PositionFixElements", "Id", cascadeDelete: true);

            // One window per fix-session link spans that session's times. The inner join to
            // DataSources skips fixes whose source is NULL or missing, and DISTINCT merges
            // repeats. The element Id is looked up by name, so enum names must match these
            // literals. A fix linked to two sessions gets two Position windows.
            Sql("INSERT INTO PositionFixWindows (PositionFixId, PositionFixElementId, DataSourceId, UtcStartTime, UtcEndTime) " +
                "SELECT DISTINCT PFS.PositionFixId, PFE.Id, DS.DataSourceId, S.UtcStartTime, S.UtcEndTime FROM PositionFixSessions PFS, PositionFixElements PFE, Sessions S, PositionFixes PF, DataSources DS " +
                "WHERE S.Id = PFS.SessionId AND PFS.PositionFixId = PF.Id AND DS.DataSourceId = PF.PositionDataSourceId AND PFE.Name = 'Position'");
            Sql("INSERT INTO PositionFixWindows (PositionFixId, PositionFixElementId, DataSourceId, UtcStartTime, UtcEndTime) " +
                "SELECT DISTINCT PFS.PositionFixId, PFE.Id, DS.DataSourceId, S.UtcStartTime, S.UtcEndTime FROM PositionFixSessions PFS, PositionFixElements PFE, Sessions S, PositionFixes PF, DataSources DS " +
                "WHERE S.Id = PFS.SessionId AND PFS.PositionFixId = PF.Id AND DS.DataSourceId = PF.ElevationDataSourceId AND PFE.Name = 'Elevation'");
            Sql("INSERT INTO PositionFixWindows (PositionFixId, PositionFixElementId, DataSourceId, UtcStartTime, UtcEndTime) " +
                "SELECT DISTINCT PFS.PositionFixId, PFE.Id, DS.DataSourceId, S.UtcStartTime, S.UtcEndTime FROM PositionFixSessions PFS, PositionFixElements PFE, Sessions S, PositionFixes PF, DataSources DS " +
                "WHERE S.Id = PFS.SessionId AND PFS.PositionFixId = PF.Id AND DS.DataSourceId = PF.HeadingDataSourceId AND PFE.Name = 'Heading'");
            Sql("INSERT INTO PositionFixWindows (PositionFixId, PositionFixElementId, DataSourceId, UtcStartTime, UtcEndTime) " +
                "SELECT DISTINCT PFS.PositionFixId, PFE.Id, DS.DataSourceId, S.UtcStartTime, S.UtcEndTime FROM PositionFixSessions PFS, PositionFixElements PFE, Sessions S, PositionFixes PF, DataSources DS " +
                "WHERE S.Id = PFS.SessionId AND PFS.PositionFixId = PF.Id AND DS.DataSourceId = PF.AttitudeDataSourceId AND PFE.Name = 'Attitude'");

            // Dropped last because the copy steps above read these columns.
            DropColumn("dbo.PositionFixes", "PositionDataSourceId");
            DropColumn("dbo.PositionFixes", "ElevationDataSourceId");
            DropColumn("dbo.PositionFixes", "HeadingDataSourceId");
            DropColumn("dbo.PositionFixes", "AttitudeDataSourceId");
        }
        
        /// <summary>
        /// The re-added columns come back nullable and empty, and rows copied into
        /// PositionFixDataSources stay.
        /// </summary>
        public override void Down()
        {
            AddColumn("dbo.PositionFixes", "AttitudeDataSourceId", c => c.Guid());
            AddColumn("dbo.PositionFixes", "HeadingDataSourceId", c => c.Guid());
            AddColumn("dbo.PositionFixes", "ElevationDataSourceId", c => c.Guid());
            AddColumn("dbo.PositionFixes", "PositionDataSourceId", c => c.Guid());
            // Keys go before their indexes, columns and tables; PositionFixElements is dropped
            // once no key points at it.
            DropForeignKey("dbo.PositionFixWindows", "PositionFixElementId", "dbo.PositionFixElements");
            DropForeignKey("dbo.PositionFixWindows", "PositionFixId", "dbo.PositionFixes");
            DropForeignKey("dbo.PositionFixDataSources", "PositionFixElementId", "dbo.PositionFixElements");
            DropIndex("dbo.PositionFixWindows", new[] { "PositionFixElementId" });
            DropIndex("dbo.PositionFixWindows", new[] { "PositionFixId" });
            DropIndex("dbo.PositionFixDataSources", new[] { "PositionFixElementId" });
            DropColumn("dbo.PositionFixDataSources", "PositionFixElementId");
            DropTable("dbo.PositionFixWindows");
            DropTable("dbo.PositionFixElements");
        }
    }
}
