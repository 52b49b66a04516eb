/*
 * Adds PositionFixDataSources, linking a position fix to data source Guids, one row per link with
 * its own identity key. Deleting a fix cascades to its links. Down undoes this in reverse order:
 * foreign key, then index, then the table, since the key depends on both.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class PositionFixes2 : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.PositionFixDataSources",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PositionFixId = c.Int(nullable: false),
                        DataSourceId = c.Guid(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.PositionFixes", t => t.PositionFixId, cascadeDelete: true)
                .Index(t => t.PositionFixId);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.PositionFixDataSources", "PositionFixId", "dbo.PositionFixes");
            DropIndex("dbo.PositionFixDataSources", new[] { "PositionFixId" });
            DropTable("dbo.PositionFixDataSources");
        }
    }
}
