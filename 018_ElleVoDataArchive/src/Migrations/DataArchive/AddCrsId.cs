/*
 * Up adds a required integer CrsCode column to dbo.ElevationObs and dbo.Geographic2DObs; Down
 * drops both in reverse order so the migration can be rolled back.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.Data.Entity.Migrations;
    
    public partial class AddCrsId : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.ElevationObs", "CrsCode", c => c.Int(nullable: false));
            AddColumn("dbo.Geographic2DObs", "CrsCode", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Geographic2DObs", "CrsCode");
            DropColumn("dbo.ElevationObs", "CrsCode");
        }
    }
}
