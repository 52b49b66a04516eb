/*
 * Renames the PositionFixDatabases table to OnDemandDatabases and adds nullable Name and
 * Description text columns to ArchiveDatabases. Down reverses both changes.
 */
namespace ElleVo.DataArchive.Migrations.Project
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class OnDemandDatabases : DbMigration
    {
        public override void Up()
        {
            RenameTable("dbo.PositionFixDatabases", "OnDemandDatabases");
            AddColumn("dbo.ArchiveDatabases", "Name", c => c.String());
            AddColumn("dbo.ArchiveDatabases", "Description", c => c.String());
        }
        
        public override void Down()
        {
            // The columns are dropped before the rename is undone, so any stored names and
            // descriptions are lost.
            DropColumn("dbo.ArchiveDatabases", "Description");
            DropColumn("dbo.ArchiveDatabases", "Name");
            RenameTable("dbo.OnDemandDatabases", "PositionFixDatabases");
        }
    }
}
