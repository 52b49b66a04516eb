/*
 * Up calls ChangeIdentity with SwitchIdentityOff on dbo.ObservationTypes.Id, naming
 * dbo.DataSources.ObservationTypeId as a dependent column; Down passes SwitchIdentityOn for the
 * same pair to reverse it.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.Data.Entity.Migrations;
    
    public partial class RemoveObsTypeIdenty : DbMigration
    {
        public override void Up()
        {
            this.ChangeIdentity(IdentityChange.SwitchIdentityOff, "dbo.ObservationTypes", "Id")
                .WithDependentColumn("dbo.DataSources", "ObservationTypeId");
        }
        
        public override void Down()
        {
            this.ChangeIdentity(IdentityChange.SwitchIdentityOn, "dbo.ObservationTypes", "Id")
                .WithDependentColumn("dbo.DataSources", "ObservationTypeId");
        }
    }
}
