/*
 * Entity Framework 6 code-first migration that adds five tables for fixes, their sources, saved
 * queries, images and positions, and removes them again. Up creates each table with its primary
 * key, foreign keys and an index on every foreign-key column. Down undoes this in three passes:
 * foreign keys, then indexes, then tables. The designer part of the same class supplies the
 * migration id and model snapshot that Entity Framework uses to place this step in the migration
 * history.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class QuickFixReport : DbMigration
    {
        /// <summary>
        /// The cascade chain runs from a Station to its FixSources, then to their Fixes, then to
        /// each fix's images and positions. Deleting a Session also removes its fixes.
        /// </summary>
        public override void Up()
        {
            // SessionId is nullable, so a fix may exist without a session. FixSourceId is
            // required. Both times use datetime2 with precision 7.
            CreateTable(
                "dbo.Fixes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 50),
                        FixSourceId = c.Int(nullable: false),
                        SessionId = c.Int(),
                        Description = c.String(),
                        Notes = c.String(),
                        TimeOfFix = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        LastCalculationDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        UseInCalculation = c.Boolean(nullable: false),
                        TargetId = c.Guid(nullable: false),
                        History = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.FixSources", t => t.FixSourceId, cascadeDelete: true)
                .ForeignKey("dbo.Sessions", t => t.SessionId, cascadeDelete: true)
                .Index(t => t.FixSourceId)
                .Index(t => t.SessionId);
            
            // Each source belongs to one station, keyed by a Guid rather than an int.
            CreateTable(
                "dbo.FixSources",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        StationId = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 50),
                        Description = c.String(),
                        Notes = c.String(),
                        Type = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Stations", t => t.StationId, cascadeDelete: true)
                .Index(t => t.StationId);
            
            // FixSource_Id is nullable and has no cascade. Queries that point at a source must be
            // removed or unlinked before the database will let that source be deleted.
            CreateTable(
                "dbo.FixQueries",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        QueryName = c.String(nullable: false),
                        QueryText = c.String(),
                        QueryNotes = c.String(),
                        QueryGuid = c.String(nullable: false),
                        Type = c.Int(nullable: false),
                        FixSource_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.FixSources", t => t.FixSource_Id)
                .Index(t => t.FixSource_Id);
            
            // Image bytes are stored in the SQL Server image type, and each image is deleted along
            // with its fix.
            CreateTable(
                "dbo.FixImages",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                        FixId = c.Int(nullable: false),
                        Data = c.Binary(nullable: false, storeType: "image"),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Fixes", t => t.FixId, cascadeDelete: true)
                .Index(t => t.FixId);
            
            // Only the FixId link cascades. The three observation links are optional and have no
            // cascade, so a referenced observation can't be deleted while a position still points
            // at it.
            CreateTable(
                "dbo.FixPositions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false),
                        FixId = c.Int(nullable: false),
                        Index = c.Int(nullable: false),
                        Geographic2DObsId = c.Int(),
                        ElevationObsId = c.Int(),
                        HeadingObsId = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.ElevationObs", t => t.ElevationObsId)
                .ForeignKey("dbo.Fixes", t => t.FixId, cascadeDelete: true)
                .ForeignKey("dbo.Geographic2DObs", t => t.Geographic2DObsId)
                .ForeignKey("dbo.HeadingObs", t => t.HeadingObsId)
                .Index(t => t.FixId)
                .Index(t => t.Geographic2DObsId)
                .Index(t => t.ElevationObsId)
                .Index(t => t.HeadingObsId);
            
        }
        
        /// <summary>
        /// All foreign keys are dropped first, so the later DropTable calls can't fail on a
        /// reference from a table that still exists. This holds whatever order the tables are
        /// dropped in.
        /// </summary>
        public override void Down()
        {
            DropForeignKey("dbo.Fixes", "SessionId", "dbo.Sessions");
            DropForeignKey("dbo.FixPositions", "HeadingObsId", "dbo.HeadingObs");
            DropForeignKey("dbo.FixPositions", "Geographic2DObsId", "dbo.Geographic2DObs");
            DropForeignKey("dbo.FixPositions", "FixId", "dbo.Fixes");
            DropForeignKey("dbo.FixPositions", "ElevationObsId", "dbo.ElevationObs");
            DropForeignKey("dbo.FixImages", "FixId", "dbo.Fixes");
            DropForeignKey("dbo.Fixes", "FixSourceId", "dbo.FixSources");
            DropForeignKey("dbo.FixSources", "StationId", "dbo.Stations");
            DropForeignKey("dbo.FixQueries", "FixSource_Id", "dbo.FixSources");
            // Each index was created on a foreign-key column in Up, and it is dropped here before
            // its table is dropped.
            DropIndex("dbo.FixPositions", new[] { "HeadingObsId" });
            DropIndex("dbo.FixPositions", new[] { "ElevationObsId" });
            DropIndex("dbo.FixPositions", new[] { "Geographic2DObsId" });
            DropIndex("dbo.FixPositions", new[] { "FixId" });
            DropIndex("dbo.FixImages", new[] { "FixId" });
            DropIndex("dbo.FixQueries", new[] { "FixSource_Id" });
            DropIndex("dbo.FixSources", new[] { "StationId" });
            DropIndex("dbo.Fixes", new[] { "SessionId" });
            DropIndex("dbo.Fixes", new[] { "FixSourceId" });
            DropTable("dbo.FixPositions");
            DropTable("dbo.FixImages");
            DropTable("dbo.FixQueries");
            DropTable("dbo.FixSources");
            DropTable("dbo.Fixes");
        }
    }
}
