/*
 * Groups one body's observation streams under a single selectable data source, with one archive
 * child per observation kind. The constructor creates and registers each child, passing the shared
 * capacity to most of them. Each PublishObservation overload routes an observation to its matching
 * child. A linear velocity observation is also split into course, horizontal and vertical
 * observations for the children that carry those kinds.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using System;

namespace ElleVo.NavViewCore.Observations
{
    public class BodyStateDataSource : DataSource
    {
        /// <summary>
        /// A shared placeholder instance named "None" with an empty Guid and a capacity of 5.
        /// </summary>
        public static BodyStateDataSource None = new(new UniqueName("None", Guid.Empty), capacity: 5);

        
        public ArchiveDataSource<Geographic2DObservation> Geo2DDataSource { get; }
        public ArchiveDataSource<HeadingObservation> HeadingDataSource { get;  }
        public ArchiveDataSource<HeadingObservation> CmgDataSource { get;  }
        public ArchiveDataSource<PitchRollObservation> PitchRollDataSource { get;  }
        public ArchiveDataSource<ElevationObservation> ElevationDataSource { get;  }
        public ArchiveDataSource<HeaveObservation> HeaveDataSource { get;  }
        public ArchiveDataSource<VelocityHorizontalObservation> VelocityHorzDataSource { get;  }
        public ArchiveDataSource<VelocityVerticalObservation> VelocityVertDataSource { get;  }
        public ArchiveDataSource<LinearVelocityObservation> LinearVelocityDataSource { get; }
        public ArchiveDataSource<AngularVelocityObservation> AngularVelocityDataSource { get; }
        public ArchiveDataSource<LinearAccelerationObservation> LinearAccelerationDataSource { get; }
        public ArchiveDataSource<AngularAccelerationObservation> AngularAccelerationDataSource { get; }
        /// <summary>
        /// Every child except CmgDataSource receives this capacity. CmgDataSource is created with
        /// AddArchiveChild's default.
        /// </summary>
        public BodyStateDataSource(IUniqueName source, int capacity = 5) : base(source)
        {
            this.isSelectable = true;

            // The display name is a lambda, so it shows the working CRS name and code current at
            // the time it is evaluated, not at construction. The child is built directly, so it
            // must be added with AddChild.
            this.Geo2DDataSource = new WorkingGeographic2DDataSource(this.Id, "Geographic2DObservation", () => $"Geo2D ({Geodesy.Instance.Working.Geog2DCrsName}-{Geodesy.Instance.Working.Geog2DCrsCode}) (Working)", string.Empty, capacity);
            this.AddChild(Geo2DDataSource);
            
            this.HeadingDataSource = this.AddArchiveChild<HeadingObservation>("HeadingObservation", LocalizedResources.Strings.Heading, capacity: capacity);

            // Course over ground is stored as heading observations and is fed only by the linear
            // velocity overload of PublishObservation.
            this.CmgDataSource = this.AddArchiveChild<HeadingObservation>("CourseOverGround", "Course over ground");

            // The vertical CRS is supplied through a lambda and read from Geodesy when it is
            // needed. Like Geo2D, this child is registered explicitly.
            this.ElevationDataSource = NavViewCore.Observations.ElevationDataSource.Create(this.Id, "ElevationObservation", () => Geodesy.Instance.VerticalCrs, null, capacity);
            this.AddChild(ElevationDataSource);

            this.PitchRollDataSource = this.AddArchiveChild<PitchRollObservation>("PitchRollObservation", LocalizedResources.Strings.PitchRoll, LocalizedResources.Strings.PitchRoll, capacity: capacity);

            this.HeaveDataSource = this.AddArchiveChild<HeaveObservation>("HeaveObservation", LocalizedResources.Strings.Heave, LocalizedResources.Strings.Heave, capacity: capacity);

            this.VelocityHorzDataSource = this.AddArchiveChild<VelocityHorizontalObservation>("VelocityHorizontalObservation", LocalizedResources.Strings.HorizontalVelocity, LocalizedResources.Strings.HorizontalVelocity, capacity: capacity);

            this.VelocityVertDataSource = this.AddArchiveChild<VelocityVerticalObservation>("VelocityVerticalObservation", LocalizedResources.Strings.VerticalVelocity, LocalizedResources.Strings.VerticalVelocity, capacity: capacity);

            this.LinearVelocityDataSource = this.AddArchiveChild<LinearVelocityObservation>("LinearVelocity", "Linear Velocity", "Linear Velocity", capacity: capacity);
            this.AngularVelocityDataSource = this.AddArchiveChild<AngularVelocityObservation>("AngularVelocity", "Angular Velocity", "Angular Velocity", capacity: capacity);
            this.LinearAccelerationDataSource = this.AddArchiveChild<LinearAccelerationObservation>("LinearAcceleration", "Linear Acceleration", "Linear Acceleration", capacity: capacity);
            this.AngularAccelerationDataSource = this.AddArchiveChild<AngularAccelerationObservation>("AngularAcceleration", "Angular Acceleration", "Angular Acceleration", capacity: capacity);
        }
        public void PublishObservation(Geographic2DObservation obs)
        {
            this.Geo2DDataSource.Publish(obs);
        }
        public void PublishObservation(HeadingObservation obs)
        {
            this.HeadingDataSource.Publish(obs);
        }
        public void PublishObservation(ElevationObservation obs)
        {
            this.ElevationDataSource.Publish(obs);
        }
        public void PublishObservation(PitchRollObservation obs)
        {
            this.PitchRollDataSource.Publish(obs);
        }
        public void PublishObservation(HeaveObservation obs)
        {
            this.HeaveDataSource.Publish(obs);
        }
        /// <summary>
        /// obs must not be null, because its members are read after it is archived. For example,
        /// with valid X and Y but an invalid Z, it goes to LinearVelocityDataSource and
        /// VelocityHorzDataSource, and to CmgDataSource if its COG is valid, but not to
        /// VelocityVertDataSource.
        /// </summary>
        public void PublishObservation(LinearVelocityObservation obs)
        {
            this.LinearVelocityDataSource.Publish(obs);

            if (obs.COG.IsValid)
                this.CmgDataSource.Publish(new HeadingObservation(obs.SystemTime, obs.COG));

            // Horizontal velocity is published only when both X and Y are valid, together with
            // their sigmas and the observation's reference frame.
            if (obs.LinearVelocity3D.X.IsValid && obs.LinearVelocity3D.Y.IsValid)
                this.VelocityHorzDataSource.Publish(new VelocityHorizontalObservation(obs.SystemTime, obs.ReferenceFrame, obs.XVelocity, obs.YVelocity, obs.XVelocitySigma, obs.YVelocitySigma));

            // Vertical velocity is published whenever Z is valid, independently of the horizontal
            // components.
            if (obs.LinearVelocity3D.Z.IsValid)
                this.VelocityVertDataSource.Publish(new VelocityVerticalObservation(obs.SystemTime, obs.ZVelocity, obs.ZVelocitySigma));
        }

        public void PublishObservation(AngularVelocityObservation obs)
        {
            this.AngularVelocityDataSource.Publish(obs);
        }

        public void PublishObservation(LinearAccelerationObservation obs)
        {
            this.LinearAccelerationDataSource.Publish(obs);
        }

        public void PublishObservation(AngularAccelerationObservation obs)
        {
            this.AngularAccelerationDataSource.Publish(obs);
        }

    }
}
