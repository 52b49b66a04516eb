namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class RejectedObservations : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RejectedObservations));
        
        public override void Up()
        {
            AddColumn("dbo.AltitudeObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.AngleObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.DistanceObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.DoubleObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.ElevationObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.ForceObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.Geographic2DObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.HeadingObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.HeaveObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.IntegerObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.OnePpsObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.PitchRollObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.PressureObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.SurgeSwayObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.TemperatureObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.TotalStationObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.UsblObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.VelocityHorizontalObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.VelocityVerticalObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.YawObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.SpeedObs", "Rejected", c => c.Boolean());
            AddColumn("dbo.ConductivityObs", "Rejected", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("dbo.ConductivityObs", "Rejected");
            DropColumn("dbo.SpeedObs", "Rejected");
            DropColumn("dbo.YawObs", "Rejected");
            DropColumn("dbo.VelocityVerticalObs", "Rejected");
            DropColumn("dbo.VelocityHorizontalObs", "Rejected");
            DropColumn("dbo.UsblObs", "Rejected");
            DropColumn("dbo.TotalStationObs", "Rejected");
            DropColumn("dbo.TemperatureObs", "Rejected");
            DropColumn("dbo.SurgeSwayObs", "Rejected");
            DropColumn("dbo.PressureObs", "Rejected");
            DropColumn("dbo.PitchRollObs", "Rejected");
            DropColumn("dbo.OnePpsObs", "Rejected");
            DropColumn("dbo.IntegerObs", "Rejected");
            DropColumn("dbo.HeaveObs", "Rejected");
            DropColumn("dbo.HeadingObs", "Rejected");
            DropColumn("dbo.Geographic2DObs", "Rejected");
            DropColumn("dbo.ForceObs", "Rejected");
            DropColumn("dbo.ElevationObs", "Rejected");
            DropColumn("dbo.DoubleObs", "Rejected");
            DropColumn("dbo.DistanceObs", "Rejected");
            DropColumn("dbo.AngleObs", "Rejected");
            DropColumn("dbo.AltitudeObs", "Rejected");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201406031813081_RejectedObservations"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
