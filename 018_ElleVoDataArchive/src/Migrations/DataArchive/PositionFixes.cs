/*
 * Adds and removes, through Entity Framework 6 code-based migrations, the schema for position
 * fixes: a parent table, a link table to the Sessions table, and a child table of per-target
 * readings. Up builds the parent table first because both other tables point at it; Down tears
 * everything down in reverse dependency order. The other half of this partial class supplies the
 * migration Id and the stored target model that the migration runner compares against.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PositionFixes : DbMigration
    {
        public override void Up()
        {
            // Parent table; it carries no foreign keys itself, so it can be created first.
            CreateTable(
                "dbo.PositionFixes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ChannelId = c.Guid(nullable: false),
                        Tag = c.String(),
                        CorrelationId = c.String(),
                        RecordingId = c.Guid(),
                        TrialId = c.Guid(),
                        StationId = c.Guid(),
                        TargetId = c.Guid(),
                        ComputerIdentity = c.String(),
                        SessionId = c.Int(nullable: false),
                        RemoteSessionId = c.String(),
                        TrialInstanceId = c.Int(nullable: false),
                        TrialFeedbackInstanceId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Link table; dbo.Sessions must already exist for its foreign key to be created. With
            // cascadeDelete, deleting either a position fix or a session also deletes the linking
            // rows.
            CreateTable(
                "dbo.PositionFixSessions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PositionFixId = c.Int(nullable: false),
                        SessionId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.PositionFixes", t => t.PositionFixId, cascadeDelete: true)
                .ForeignKey("dbo.Sessions", t => t.SessionId, cascadeDelete: true)
                .Index(t => t.SessionId)
                .Index(t => t.PositionFixId);
            
            // Holds one row per target reading of a fix, and these rows are deleted together with
            // their parent fix.
            CreateTable(
                "dbo.PositionFixTargets",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PositionFixId = c.Int(nullable: false),
                        Azimuth = c.Double(nullable: false),
                        Elevation = c.Double(nullable: false),
                        Range = c.Double(nullable: false),
                        TrialInstanceId = c.Int(nullable: false),
                        TrialTime = c.Double(),
                        Pending = c.Boolean(),
                        TrialId = c.Guid(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.PositionFixes", t => t.PositionFixId, cascadeDelete: true)
                .Index(t => t.PositionFixId);
            
        }
        
        public override void Down()
        {
            // Constraints go first, since a table still referenced by a foreign key cannot be
            // dropped.
            DropForeignKey("dbo.PositionFixTargets", "PositionFixId", "dbo.PositionFixes");
            DropForeignKey("dbo.PositionFixSessions", "SessionId", "dbo.Sessions");
            DropForeignKey("dbo.PositionFixSessions", "PositionFixId", "dbo.PositionFixes");
            DropIndex("dbo.PositionFixTargets", new[] { "PositionFixId" });
            DropIndex("dbo.PositionFixSessions", new[] { "PositionFixId" });
            DropIndex("dbo.PositionFixSessions", new[] { "SessionId" });
            // Child tables are dropped before dbo.PositionFixes, which they referenced.
            DropTable("dbo.PositionFixTargets");
            DropTable("dbo.PositionFixSessions");
            DropTable("dbo.PositionFixes");
        }
    }
}
