/*
 * Adds tagging to the schema: Up creates a Tags table and a ChangeTags table that links each
 * change log row to one tag. Down undoes this by dropping the foreign keys and indexes on
 * ChangeTags before dropping both tables.
 */
namespace ElleVo.Documents.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddTags : DbMigration
    {
        public override void Up()
        {
            // Both foreign keys cascade, so deleting a change log or a tag also deletes its
            // ChangeTags rows. Deleted is a separate non-null flag on each row.
            CreateTable(
                "dbo.ChangeTags",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ChangeLogId = c.Int(nullable: false),
                        TagId = c.Int(nullable: false),
                        Deleted = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.ChangeLogs", t => t.ChangeLogId, cascadeDelete: true)
                .ForeignKey("dbo.Tags", t => t.TagId, cascadeDelete: true)
                .Index(t => t.ChangeLogId)
                .Index(t => t.TagId);
            
            CreateTable(
                "dbo.Tags",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Description = c.String(),
                        Deleted = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // The constraints go first because a table that a foreign key still points at cannot
            // be dropped.
            DropForeignKey("dbo.ChangeTags", "TagId", "dbo.Tags");
            DropForeignKey("dbo.ChangeTags", "ChangeLogId", "dbo.ChangeLogs");
            DropIndex("dbo.ChangeTags", new[] { "TagId" });
            DropIndex("dbo.ChangeTags", new[] { "ChangeLogId" });
            DropTable("dbo.Tags");
            DropTable("dbo.ChangeTags");
        }
    }
}
