namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class AddObservationTableIndexes : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddObservationTableIndexes));
        
        string IMigrationMetadata.Id
        {
            get { return "202406181632377_AddObservationTableIndexes"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateIndex("dbo.AltitudeObs", "DataSourceId");
            CreateIndex("dbo.AltitudeObs", "UtcTime");
            CreateIndex("dbo.AngleObs", "DataSourceId");
            CreateIndex("dbo.AngleObs", "UtcTime");
            CreateIndex("dbo.AngularAccelerationObs", "DataSourceId");
            CreateIndex("dbo.AngularAccelerationObs", "UtcTime");
            CreateIndex("dbo.AngularVelocityObs", "DataSourceId");
            CreateIndex("dbo.AngularVelocityObs", "UtcTime");
            CreateIndex("dbo.BooleanObs", "DataSourceId");
            CreateIndex("dbo.BooleanObs", "UtcTime");
            CreateIndex("dbo.ConductivityObs", "DataSourceId");
            CreateIndex("dbo.ConductivityObs", "UtcTime");
            CreateIndex("dbo.DensityObs", "DataSourceId");
            CreateIndex("dbo.DensityObs", "UtcTime");
            CreateIndex("dbo.DistanceAngleObs", "DataSourceId");
            CreateIndex("dbo.DistanceAngleObs", "UtcTime");
            CreateIndex("dbo.DistanceObs", "DataSourceId");
            CreateIndex("dbo.DistanceObs", "UtcTime");
            CreateIndex("dbo.DoubleObs", "DataSourceId");
            CreateIndex("dbo.DoubleObs", "UtcTime");
            CreateIndex("dbo.ElevationObs", "DataSourceId");
            CreateIndex("dbo.ElevationObs", "UtcTime");
            CreateIndex("dbo.Geographic2DObs", "DataSourceId");
            CreateIndex("dbo.Geographic2DObs", "UtcTime");
            CreateIndex("dbo.HeadingObs", "DataSourceId");
            CreateIndex("dbo.HeadingObs", "UtcTime");
            CreateIndex("dbo.ForceObs", "DataSourceId");
            CreateIndex("dbo.ForceObs", "UtcTime");
            CreateIndex("dbo.HeaveObs", "DataSourceId");
            CreateIndex("dbo.HeaveObs", "UtcTime");
            CreateIndex("dbo.IntegerObs", "DataSourceId");
            CreateIndex("dbo.IntegerObs", "UtcTime");
            CreateIndex("dbo.LeverArmObs", "DataSourceId");
            CreateIndex("dbo.LeverArmObs", "UtcTime");
            CreateIndex("dbo.LinearAccelerationObs", "DataSourceId");
            CreateIndex("dbo.LinearAccelerationObs", "UtcTime");
            CreateIndex("dbo.LinearVelocityObs", "DataSourceId");
            CreateIndex("dbo.LinearVelocityObs", "UtcTime");
            CreateIndex("dbo.UsblObs", "DataSourceId");
            CreateIndex("dbo.UsblObs", "UtcTime");
            CreateIndex("dbo.OnePpsObs", "DataSourceId");
            CreateIndex("dbo.OnePpsObs", "UtcTime");
            CreateIndex("dbo.PitchRollObs", "DataSourceId");
            CreateIndex("dbo.PitchRollObs", "UtcTime");
            CreateIndex("dbo.PressureObs", "DataSourceId");
            CreateIndex("dbo.PressureObs", "UtcTime");
            CreateIndex("dbo.RelativePositionObs", "DataSourceId");
            CreateIndex("dbo.RelativePositionObs", "UtcTime");
            CreateIndex("dbo.SpeedObs", "DataSourceId");
            CreateIndex("dbo.SpeedObs", "UtcTime");
            CreateIndex("dbo.StringObs", "DataSourceId");
            CreateIndex("dbo.StringObs", "UtcTime");
            CreateIndex("dbo.SurgeSwayObs", "DataSourceId");
            CreateIndex("dbo.SurgeSwayObs", "UtcTime");
            CreateIndex("dbo.TemperatureObs", "DataSourceId");
            CreateIndex("dbo.TemperatureObs", "UtcTime");
            CreateIndex("dbo.TimeSpanObs", "DataSourceId");
            CreateIndex("dbo.TimeSpanObs", "UtcTime");
            CreateIndex("dbo.TorqueObs", "DataSourceId");
            CreateIndex("dbo.TorqueObs", "UtcTime");
            CreateIndex("dbo.TotalStationObs", "DataSourceId");
            CreateIndex("dbo.TotalStationObs", "UtcTime");
            CreateIndex("dbo.VelocityHorizontalObs", "DataSourceId");
            CreateIndex("dbo.VelocityHorizontalObs", "UtcTime");
            CreateIndex("dbo.VelocityVerticalObs", "DataSourceId");
            CreateIndex("dbo.VelocityVerticalObs", "UtcTime");
            CreateIndex("dbo.YawObs", "DataSourceId");
            CreateIndex("dbo.YawObs", "UtcTime");
        }
        
        public override void Down()
        {
            DropIndex("dbo.YawObs", new[] { "UtcTime" });
            DropIndex("dbo.YawObs", new[] { "DataSourceId" });
            DropIndex("dbo.VelocityVerticalObs", new[] { "UtcTime" });
            DropIndex("dbo.VelocityVerticalObs", new[] { "DataSourceId" });
            DropIndex("dbo.VelocityHorizontalObs", new[] { "UtcTime" });
            DropIndex("dbo.VelocityHorizontalObs", new[] { "DataSourceId" });
            DropIndex("dbo.TotalStationObs", new[] { "UtcTime" });
            DropIndex("dbo.TotalStationObs", new[] { "DataSourceId" });
            DropIndex("dbo.TorqueObs", new[] { "UtcTime" });
            DropIndex("dbo.TorqueObs", new[] { "DataSourceId" });
            DropIndex("dbo.TimeSpanObs", new[] { "UtcTime" });
            DropIndex("dbo.TimeSpanObs", new[] { "DataSourceId" });
            DropIndex("dbo.TemperatureObs", new[] { "UtcTime" });
            DropIndex("dbo.TemperatureObs", new[] { "DataSourceId" });
            DropIndex("dbo.SurgeSwayObs", new[] { "UtcTime" });
            DropIndex("dbo.SurgeSwayObs", new[] { "DataSourceId" });
            DropIndex("dbo.StringObs", new[] { "UtcTime" });
            DropIndex("dbo.StringObs", new[] { "DataSourceId" });
            DropIndex("dbo.SpeedObs", new[] { "UtcTime" });
            DropIndex("dbo.SpeedObs", new[] { "DataSourceId" });
            DropIndex("dbo.RelativePositionObs", new[] { "UtcTime" });
            DropIndex("dbo.RelativePositionObs", new[] { "DataSourceId" });
            DropIndex("dbo.PressureObs", new[] { "UtcTime" });
            DropIndex("dbo.PressureObs", new[] { "DataSourceId" });
            DropIndex("dbo.PitchRollObs", new[] { "UtcTime" });
            DropIndex("dbo.PitchRollObs", new[] { "DataSourceId" });
            DropIndex("dbo.OnePpsObs", new[] { "UtcTime" });
            DropIndex("dbo.OnePpsObs", new[] { "DataSourceId" });
            DropIndex("dbo.UsblObs", new[] { "UtcTime" });
            DropIndex("dbo.UsblObs", new[] { "DataSourceId" });
            DropIndex("dbo.LinearVelocityObs", new[] { "UtcTime" });
            DropIndex("dbo.LinearVelocityObs", new[] { "DataSourceId" });
            DropIndex("dbo.LinearAccelerationObs", new[] { "UtcTime" });
            DropIndex("dbo.LinearAccelerationObs", new[] { "DataSourceId" });
            DropIndex("dbo.LeverArmObs", new[] { "UtcTime" });
            DropIndex("dbo.LeverArmObs", new[] { "DataSourceId" });
            DropIndex("dbo.IntegerObs", new[] { "UtcTime" });
            DropIndex("dbo.IntegerObs", new[] { "DataSourceId" });
            DropIndex("dbo.HeaveObs", new[] { "UtcTime" });
            DropIndex("dbo.HeaveObs", new[] { "DataSourceId" });
            DropIndex("dbo.ForceObs", new[] { "UtcTime" });
            DropIndex("dbo.ForceObs", new[] { "DataSourceId" });
            DropIndex("dbo.HeadingObs", new[] { "UtcTime" });
            DropIndex("dbo.HeadingObs", new[] { "DataSourceId" });
            DropIndex("dbo.Geographic2DObs", new[] { "UtcTime" });
            DropIndex("dbo.Geographic2DObs", new[] { "DataSourceId" });
            DropIndex("dbo.ElevationObs", new[] { "UtcTime" });
            DropIndex("dbo.ElevationObs", new[] { "DataSourceId" });
            DropIndex("dbo.DoubleObs", new[] { "UtcTime" });
            DropIndex("dbo.DoubleObs", new[] { "DataSourceId" });
            DropIndex("dbo.DistanceObs", new[] { "UtcTime" });
            DropIndex("dbo.DistanceObs", new[] { "DataSourceId" });
            DropIndex("dbo.DistanceAngleObs", new[] { "UtcTime" });
            DropIndex("dbo.DistanceAngleObs", new[] { "DataSourceId" });
            DropIndex("dbo.DensityObs", new[] { "UtcTime" });
            DropIndex("dbo.DensityObs", new[] { "DataSourceId" });
            DropIndex("dbo.ConductivityObs", new[] { "UtcTime" });
            DropIndex("dbo.ConductivityObs", new[] { "DataSourceId" });
            DropIndex("dbo.BooleanObs", new[] { "UtcTime" });
            DropIndex("dbo.BooleanObs", new[] { "DataSourceId" });
            DropIndex("dbo.AngularVelocityObs", new[] { "UtcTime" });
            DropIndex("dbo.AngularVelocityObs", new[] { "DataSourceId" });
            DropIndex("dbo.AngularAccelerationObs", new[] { "UtcTime" });
            DropIndex("dbo.AngularAccelerationObs", new[] { "DataSourceId" });
            DropIndex("dbo.AngleObs", new[] { "UtcTime" });
            DropIndex("dbo.AngleObs", new[] { "DataSourceId" });
            DropIndex("dbo.AltitudeObs", new[] { "UtcTime" });
            DropIndex("dbo.AltitudeObs", new[] { "DataSourceId" });
        }
    }
}
