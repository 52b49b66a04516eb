/*
 * Creates the pipelay schema: a Pipelays table keyed by an identity Id, and a PipelineJoints table
 * whose rows each belong to one pipelay through PipelayId. Down removes it in the reverse order of
 * creation.
 */
namespace ElleVo.DataArchive.Migrations.Project
{
    using System;
    using System.Data.Entity.Migrations;

    public partial class Pipelays : DbMigration
    {
        public override void Up()
        {
            // Pipelays must exist before PipelineJoints, whose foreign key references it.
            CreateTable(
                    "dbo.Pipelays",
                    c => new
                        {
                            Id = c.Int(nullable: false, identity: true),
                            Sequence = c.Guid(nullable: false),
                            IsActive = c.Boolean(),
                        })
                .PrimaryKey(t => t.Id);
            
            // PipelayId is required and cascade-deletes, so removing a pipelay removes all its
            // joints; the index on PipelayId serves that key. DateTime is stored as datetime2 with
            // precision 7 rather than the narrower datetime type.
            CreateTable(
                    "dbo.PipelineJoints",
                    c => new
                        {
                            Id = c.Int(nullable: false, identity: true),
                            PipelayId = c.Int(nullable: false),
                            Number = c.Int(nullable: false),
                            DateTime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                            Event = c.String(),
                            Result = c.String(),
                            IsJTF = c.Boolean(),
                            Note = c.String(),
                            TJoint = c.Double(nullable: false),
                            TFCMinus1 = c.Double(nullable: false),
                            TInvert = c.Double(nullable: false),
                            TRCM1 = c.Double(nullable: false),
                            TFC = c.Double(nullable: false),
                            YawCorrection = c.Double(nullable: false),
                            CorPitch = c.Double(nullable: false),
                            PayoutOnBottom = c.Double(nullable: false),
                            HasAbandoned = c.Boolean(nullable: false),
                        })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Pipelays", t => t.PipelayId, cascadeDelete: true)
                .Index(t => t.PipelayId);
        }
        
        public override void Down()
        {
            // The foreign key and its index are dropped before the table, and PipelineJoints goes
            // before Pipelays, which it referenced.
            DropForeignKey("dbo.PipelineJoints", "PipelayId", "dbo.Pipelays");
            DropIndex("dbo.PipelineJoints", new[] { "PipelayId" });
            DropTable("dbo.PipelineJoints");
            DropTable("dbo.Pipelays");
        }
    }
}
