/*
 * Replaces PipelineJoints.PayoutOnBottom with two non-nullable double columns, PayoutCMinusO and
 * PayoutCarryForward.
 */
namespace ElleVo.DataArchive.Migrations.Project
{
    using System;
    using System.Data.Entity.Migrations;

    public partial class PipelayMod1 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.PipelineJoints", "PayoutCMinusO", c => c.Double(nullable: false));
            AddColumn("dbo.PipelineJoints", "PayoutCarryForward", c => c.Double(nullable: false));
            // Any values stored in PayoutOnBottom are lost here; Down re-creates the column but
            // cannot bring them back.
            DropColumn("dbo.PipelineJoints", "PayoutOnBottom");
        }
        
        public override void Down()
        {
            // Down mirrors Up in reverse: the old column returns and both new ones go.
            AddColumn("dbo.PipelineJoints", "PayoutOnBottom", c => c.Double(nullable: false));
            DropColumn("dbo.PipelineJoints", "PayoutCarryForward");
            DropColumn("dbo.PipelineJoints", "PayoutCMinusO");
        }
    }
}
