/*
 * Creates the dbo.EventObs table in Up and removes it in Down. The table has an identity Id key, a
 * nullable Context column and non-null numeric and time columns, with separate indexes on
 * DataSourceId and UtcTime.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class EventObs : DbMigration
    {
        public override void Up()
        {
            // UtcTime is stored as datetime2 with precision 7, which holds dates before 1753 and
            // sub-millisecond fractions that the older datetime type cannot.
            CreateTable(
                "dbo.EventObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        DataSourceId = c.Int(nullable: false),
                        UtcTime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        EventId = c.Int(nullable: false),
                        DurationSeconds = c.Double(nullable: false),
                        SlewSpeedDegPerSec = c.Double(nullable: false),
                        Context = c.Int(),
                        Latitude = c.Double(nullable: false),
                        Longitude = c.Double(nullable: false),
                        Depth = c.Int(nullable: false),
                        Magnitude = c.Int(nullable: false),
                        AocRadius = c.Int(nullable: false),
                        StaRatio = c.Double(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.DataSourceId)
                .Index(t => t.UtcTime);
            
        }
        
        public override void Down()
        {
            // Down undoes Up in reverse order: the two indexes are dropped before the table, and
            // any stored rows are lost.
            DropIndex("dbo.EventObs", new[] { "UtcTime" });
            DropIndex("dbo.EventObs", new[] { "DataSourceId" });
            DropTable("dbo.EventObs");
        }
    }
}
