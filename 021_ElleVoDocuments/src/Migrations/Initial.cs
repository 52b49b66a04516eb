/*
 * Builds the document-tracking schema as an Entity Framework migration: Up creates four tables
 * linked by foreign keys, and Down removes them again. ObjectDocuments pairs a DocReferences row
 * with an ObjectReferences row under a composite key, and each of those two tables also holds a
 * nullable composite key pointing back into ObjectDocuments, so the tables reference one another
 * in a cycle. ChangeLogs records property changes against an object reference and, optionally, a
 * document reference.
 */
namespace ElleVo.Documents.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Initial : DbMigration
    {
        public override void Up()
        {
            // A ChangeLogs row must name an ObjectReferences row, and deleting that object deletes
            // its log rows. DocReferenceId is nullable and has no cascade, so deleting a
            // DocReferences row is refused while log rows still point to it.
            CreateTable(
                "dbo.ChangeLogs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedOn = c.DateTime(nullable: false),
                        PropertyName = c.String(),
                        PropertValueName = c.String(),
                        ObjectReferenceId = c.Int(nullable: false),
                        PropertyValueName2 = c.String(),
                        DocReferenceId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.DocReferences", t => t.DocReferenceId)
                .ForeignKey("dbo.ObjectReferences", t => t.ObjectReferenceId, cascadeDelete: true)
                .Index(t => t.ObjectReferenceId)
                .Index(t => t.DocReferenceId);
            
            // Both ObjectDocument_ columns are nullable, so a document need not belong to any
            // pairing; when set, together they must match one ObjectDocuments key.
            CreateTable(
                "dbo.DocReferences",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        DocumentName = c.String(),
                        ReferenceLink = c.String(),
                        CreatedOn = c.DateTime(nullable: false),
                        CreatedBy = c.String(),
                        Count = c.Int(),
                        IsArchived = c.Boolean(nullable: false),
                        ObjectDocument_DocReferenceId = c.Int(),
                        ObjectDocument_ObjectReferenceId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.ObjectDocuments", t => new { t.ObjectDocument_DocReferenceId, t.ObjectDocument_ObjectReferenceId })
                .Index(t => new { t.ObjectDocument_DocReferenceId, t.ObjectDocument_ObjectReferenceId });
            
            // The composite primary key lets a given document and object be paired only once.
            // Deleting either side removes the pairing row through the cascades.
            CreateTable(
                "dbo.ObjectDocuments",
                c => new
                    {
                        DocReferenceId = c.Int(nullable: false),
                        ObjectReferenceId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.DocReferenceId, t.ObjectReferenceId })
                .ForeignKey("dbo.ObjectReferences", t => t.ObjectReferenceId, cascadeDelete: true)
                .ForeignKey("dbo.DocReferences", t => t.DocReferenceId, cascadeDelete: true)
                .Index(t => t.DocReferenceId)
                .Index(t => t.ObjectReferenceId);
            
            // SolutionId is a required Guid. The back-reference to ObjectDocuments mirrors the one
            // on DocReferences and is likewise nullable.
            CreateTable(
                "dbo.ObjectReferences",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        CreatedBy = c.String(),
                        SolutionId = c.Guid(nullable: false),
                        ModifiedBy = c.String(),
                        ObjectDocument_DocReferenceId = c.Int(),
                        ObjectDocument_ObjectReferenceId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.ObjectDocuments", t => new { t.ObjectDocument_DocReferenceId, t.ObjectDocument_ObjectReferenceId })
                .Index(t => new { t.ObjectDocument_DocReferenceId, t.ObjectDocument_ObjectReferenceId });
            
        }
        
        /// <summary>
        /// Removes everything Up created. It drops every foreign key before any table, so the cycle
        /// between ObjectDocuments and the other two tables cannot block a table drop.
        /// </summary>
        public override void Down()
        {
            DropForeignKey("dbo.ChangeLogs", "ObjectReferenceId", "dbo.ObjectReferences");
            DropForeignKey("dbo.ObjectDocuments", "DocReferenceId", "dbo.DocReferences");
            DropForeignKey("dbo.ObjectReferences", new[] { "ObjectDocument_DocReferenceId", "ObjectDocument_ObjectReferenceId" }, "dbo.ObjectDocuments");
            DropForeignKey("dbo.ObjectDocuments", "ObjectReferenceId", "dbo.ObjectReferences");
            DropForeignKey("dbo.DocReferences", new[] { "ObjectDocument_DocReferenceId", "ObjectDocument_ObjectReferenceId" }, "dbo.ObjectDocuments");
            DropForeignKey("dbo.ChangeLogs", "DocReferenceId", "dbo.DocReferences");
            // Indexes go next, after their foreign keys are gone. This clears each table of its
            // secondary structures before the tables themselves are dropped.
            DropIndex("dbo.ObjectReferences", new[] { "ObjectDocument_DocReferenceId", "ObjectDocument_ObjectReferenceId" });
            DropIndex("dbo.ObjectDocuments", new[] { "ObjectReferenceId" });
            DropIndex("dbo.ObjectDocuments", new[] { "DocReferenceId" });
            DropIndex("dbo.DocReferences", new[] { "ObjectDocument_DocReferenceId", "ObjectDocument_ObjectReferenceId" });
            DropIndex("dbo.ChangeLogs", new[] { "DocReferenceId" });
            DropIndex("dbo.ChangeLogs", new[] { "ObjectReferenceId" });
            // With no constraints left, the four tables drop in the reverse of their creation
            // order.
            DropTable("dbo.ObjectReferences");
            DropTable("dbo.ObjectDocuments");
            DropTable("dbo.DocReferences");
            DropTable("dbo.ChangeLogs");
        }
    }
}
