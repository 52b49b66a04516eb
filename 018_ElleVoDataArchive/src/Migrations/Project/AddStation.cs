/*
 * Links archive databases to stations by adding an indexed, nullable Station_Id foreign key to
 * Stations.Id; Down reverses it.
 */
namespace ElleVo.DataArchive.Migrations.Project
{
    using System.Data.Entity.Migrations;

    public partial class AddStation : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.ArchiveDatabases", "Station_Id", c => c.Int());
            CreateIndex("dbo.ArchiveDatabases", "Station_Id");
            AddForeignKey("dbo.ArchiveDatabases", "Station_Id", "dbo.Stations", "Id");
        }
        
        public override void Down()
        {
            // The key is dropped first because the column cannot be removed while the constraint
            // still references it.
            DropForeignKey("dbo.ArchiveDatabases", "Station_Id", "dbo.Stations");
            DropIndex("dbo.ArchiveDatabases", new[] { "Station_Id" });
            DropColumn("dbo.ArchiveDatabases", "Station_Id");
        }
    }
}
