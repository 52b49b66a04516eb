/*
 * Changes the UsblObs column IsVesselReference from a boolean to a required integer named
 * UsblReference, and reverses both steps on rollback.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddUsblReferenceState : DbMigration
    {
        public override void Up()
        {
            // The type change runs before the rename because it addresses the column by its old
            // name.
            AlterColumn("dbo.UsblObs", "IsVesselReference", c => c.Int(nullable: false));
            RenameColumn("dbo.UsblObs", "IsVesselReference", "UsblReference");
        }
        
        public override void Down()
        {
            // The rename back comes first here for the same reason, since the following type
            // change uses the old name.
            RenameColumn("dbo.UsblObs", "UsblReference", "IsVesselReference");
            AlterColumn("dbo.UsblObs", "IsVesselReference", c => c.Boolean(nullable: false));
        }
    }
}
