/*
 * Adds a non-null Deleted flag to ChangeLogs, ObjectDocuments and ObjectReferences, and Down drops
 * the three columns again.
 */
namespace ElleVo.Documents.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Update : DbMigration
    {
        public override void Up()
        {
            // The columns are non-nullable and no explicit default is given, so existing rows must
            // still receive a value.
            AddColumn("dbo.ChangeLogs", "Deleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.ObjectDocuments", "Deleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.ObjectReferences", "Deleted", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.ObjectReferences", "Deleted");
            DropColumn("dbo.ObjectDocuments", "Deleted");
            DropColumn("dbo.ChangeLogs", "Deleted");
        }
    }
}
