/*
 * Adds optional DataStart and DataEnd date-time columns to dbo.DataSources; Down removes them in
 * reverse order.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.Data.Entity.Migrations;
    
    public partial class AddDataSourceTimes : DbMigration
    {
        public override void Up()
        {
            // Both columns are nullable, so rows already in the table hold NULL for both times
            // after the upgrade.
            AddColumn("dbo.DataSources", "DataStart", c => c.DateTime());
            AddColumn("dbo.DataSources", "DataEnd", c => c.DateTime());
        }
        
        public override void Down()
        {
            DropColumn("dbo.DataSources", "DataEnd");
            DropColumn("dbo.DataSources", "DataStart");
        }
    }
}
