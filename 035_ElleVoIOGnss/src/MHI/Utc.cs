using System;
using System.Linq;


namespace ElleVo.IO.Gnss.MHI
{
    /// <summary>
    /// Process variable to capture Ship Speed data.
    /// </summary>
    internal class ShipSpeedDataSource : NavViewCore.Observations.DataSource 
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="source">The source name</param>
        /// <param name="configSerializer">Serializer for a11 configuration</param>
        public ShipSpeedDataSource(ElleVo.Common.Interfaces.IUniqueName source,
            ElleVo.Common.Interfaces.IXSerializable configSerializer = null, Type dataSentenceType = null) : base(source, configSerializer, dataSentenceType)
        {
            // The five child names are registered under this source, so renaming one changes the
            // identifier that consumers look up.
            SpeedDataSource = AddChild<NavViewCore.Observations.SpeedObservation>("ShipSpeed", "Ship Speed");
            ShipLinearVelocityDataSource = AddChild<NavViewCore.Observations.LinearVelocityObservation>("LinearVelocity", "Linear Velocity");
            ShipVelocityHorizontalDataSource = AddChild<NavViewCore.Observations.VelocityHorizontalObservation>("VelocityHorizontal", "Velocity Horizontal");
            // The status children are registered beside the speed values so that a display can
            // show why the speed is missing when it is not published.
            OwnShipSpeedDataStatusDataSource = AddChild<NavViewCore.Observations.StringObservation>("OwnShipSpeedDataStatus", "Own Ship Data Status");
            OwnShipSpeedUpdateStatusDataSource = AddChild<NavViewCore.Observations.StringObservation>("OwnShipSpeedUpdateDataStatus", "Own Ship Update Status");
        }

        /// <summary>
        /// The SPEED.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.SpeedObservation> SpeedDataSource { get; private set; }
      
        /// <summary>
        /// LINEAR VELOCITY DataSource.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.LinearVelocityObservation> ShipLinearVelocityDataSource { get; private set; }
       
        /// <summary>
        /// VelocityHorizontalObservation DataSource.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.VelocityHorizontalObservation> ShipVelocityHorizontalDataSource { get; private set; }
      
        /// <summary>
        /// The Own Ship Speed data status.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.StringObservation> OwnShipSpeedDataStatusDataSource { get; private set; }

        /// <summary>
        /// The Own Ship Speed update status.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.StringObservation> OwnShipSpeedUpdateStatusDataSource { get; private set; }

      
        /// <summary>
        /// Publish the results of the decode.
        /// </summary>
        /// <param name="mhi">The results from the decode.</param>
        public void Publish(MhiNavGpsDataSentence mhi)
        {
            // Both statuses are published on every sentence, even when the speed is invalid, so
            // the status always reflects the latest sentence.
            OwnShipSpeedDataStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.OwnshipSpeedDataStatus.ToString()));
            OwnShipSpeedUpdateStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.OwnshipSpeedUpdateStatus.ToString()));

            // An invalid speed publishes nothing, so subscribers keep the last valid speed rather
            // than receiving an invalid value.
            if (mhi.ShipSpeed.IsValid)
            {
                SpeedDataSource.Publish(new NavViewCore.Observations.SpeedObservation(mhi.ActualSystemTime, mhi.ShipSpeed));

                // The velocity observations combine speed with heading. Both must be valid, so a
                // valid speed with an invalid heading still publishes the scalar speed but no
                // vector.
                if (mhi.Heading.IsValid)
                {
                    // Both vector observations are built from the same speed and heading pair and
                    // share one timestamp, so they always describe the same instant.
                    ShipVelocityHorizontalDataSource.Publish(new NavViewCore.Observations.VelocityHorizontalObservation(mhi.ActualSystemTime, mhi.ShipSpeed, mhi.Heading));
                    ShipLinearVelocityDataSource.Publish(new NavViewCore.Observations.LinearVelocityObservation(mhi.ActualSystemTime, mhi.ShipSpeed, mhi.Heading));
                }
            }
        }
      
    }


    /// <summary>
    /// Process variable to capture Water Depth data.
    /// </summary>
    internal class WaterDepthDataSource : NavViewCore.Observations.DataSource
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="source">The source name</param>
        /// <param name="configSerializer">Serializer for a11 configuration</param>
        public WaterDepthDataSource(ElleVo.Common.Interfaces.IUniqueName source,
            ElleVo.Common.Interfaces.IXSerializable configSerializer = null, Type dataSentenceType = null) : base(source, configSerializer, dataSentenceType)
        {
            // The names "DataStatus" and "UpdateStatus" are reused by the wind sources. They stay
            // distinct only because each source is registered under its own namespace.
            WaterDepthDataStatusDataSource = AddChild<NavViewCore.Observations.StringObservation>("DataStatus", "Data Status");
            WaterDepthUpdateStatusDataSource = AddChild<NavViewCore.Observations.StringObservation>("UpdateStatus", "Update Status");
            DepthDataSource = AddChild<NavViewCore.Observations.ElevationObservation>("Depth", "Depth");
        }

        /// <summary>
        /// The DataStatus of water depth.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.StringObservation> WaterDepthDataStatusDataSource { get; private set; }
       
        /// <summary>
        /// The Water Depth update status.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.StringObservation> WaterDepthUpdateStatusDataSource { get; private set; }
        
        /// <summary>
        /// The Water Depth, published as an elevation.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.ElevationObservation> DepthDataSource { get; private set; }
      
        /// <summary>
        /// Publish the results of the decode.
        /// </summary>
        /// <param name="mhi">The results from the decode.</param>
        public void Publish(MhiNavGpsDataSentence mhi)
        {
            // Statuses are published unconditionally, before the depth validity check, so they
            // appear even when no depth follows.
            WaterDepthDataStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.WaterDepthDataStatus.ToString()));
            WaterDepthUpdateStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.WaterDepthUpdateStatus.ToString()));

            // An invalid depth publishes nothing, so the last published elevation stays in place.
            if (mhi.WaterDepth.IsValid)
            {
                // The depth is passed through Inverse() before it is published, so the elevation
                // observation carries the inverted depth rather than the raw depth.
                DepthDataSource.Publish(new NavViewCore.Observations.ElevationObservation(mhi.ActualSystemTime, mhi.WaterDepth.Inverse()));
            }
        }

       
    }


    /// <summary>
    /// Common elements for any of the wind datasources
    /// </summary>
    internal class WindDataSource : NavViewCore.Observations.DataSource
    {

        /// <summary>
        /// The Update status.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.StringObservation> UpdateStatusDataSource { get; private set; }

        /// <summary>
        /// The DataStatus.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.StringObservation> DataStatusDataSource
        {
            get;
            private set;
        }
        /// <summary>
        /// ANGLE DataSource.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.AngleObservation> WindAngleDataSource { get; private set; }

        /// <summary>
        /// SPEED DataSource.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.SpeedObservation> WindSpeedDataSource { get; private set; }
       
        /// <summary>
        /// LINEAR VELOCITY DataSource.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.LinearVelocityObservation> LinearVelocityDataSource { get; private set; }


        /// <summary>
        /// VelocityHorizontalObservation DataSource.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.VelocityHorizontalObservation> WindVelocityHorizontalDataSource { get; private set; }



        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">The source name.</param>
        /// <param name="configSerializer">A serializer for configuration (optional).</param>
        /// <param name="dataSentenceType">The type of data sentence expected (optional).</param>
        public WindDataSource(ElleVo.Common.Interfaces.IUniqueName source, ElleVo.Common.Interfaces.IXSerializable configSerializer = null, Type dataSentenceType = null) : base(source, configSerializer, dataSentenceType)
        {
            // This base class only creates the children. Each derived class decides when each
            // child receives a value.
            DataStatusDataSource = AddChild<NavViewCore.Observations.StringObservation>("DataStatus", "Data Status");
            UpdateStatusDataSource = AddChild<NavViewCore.Observations.StringObservation>("UpdateStatus", "Update Status");

            // Angle, speed and the two vector children are all populated by the derived classes
            // from the same pair of wind fields.
            WindAngleDataSource = AddChild<NavViewCore.Observations.AngleObservation>("Angle", "Angle");
            WindSpeedDataSource = AddChild<NavViewCore.Observations.SpeedObservation>("Speed", "Speed");
            LinearVelocityDataSource =
                AddChild<NavViewCore.Observations.LinearVelocityObservation>("LinearVelocity", "Linear Velocity");
            WindVelocityHorizontalDataSource = AddChild<NavViewCore.Observations.VelocityHorizontalObservation>("VelocityHorizontal", "Velocity Horizontal");

        }

    }

   

    /// <summary>
    /// DataSource for processing the true wind.
    /// </summary>
    internal class TrueWindDataSource : WindDataSource
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">The source name.</param>
        /// <param name="configSerializer">A serializer for configuration (optional).</param>
        /// <param name="dataSentenceType">The type of data sentence expected (optional).</param>
        public TrueWindDataSource(ElleVo.Common.Interfaces.IUniqueName source, ElleVo.Common.Interfaces.IXSerializable configSerializer = null, Type dataSentenceType = null) : base(source, configSerializer, dataSentenceType)
        {
        }


        /// <summary>
        /// Publish the results of the decode.
        /// </summary>
        /// <param name="mhi">The results from the decode.</param>
        public void Publish(MhiNavGpsDataSentence mhi)
        {
            // True wind statuses are published on every sentence, regardless of whether the wind
            // values are valid.
            DataStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.TrueWindDataStatus.ToString()));
            UpdateStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.TrueWindUpdateStatus.ToString()));

            // True wind angle and speed are gated only on their own validity, not on the data
            // status.
            if (mhi.TrueWindDirection.IsValid)
            {
                WindAngleDataSource.Publish(new NavViewCore.Observations.AngleObservation(mhi.ActualSystemTime, mhi.TrueWindDirection));
            }

            // Speed is published independently of direction, so a valid speed with an invalid
            // direction still yields the scalar speed.
            if (mhi.TrueWindSpeed.IsValid)
            {
                WindSpeedDataSource.Publish(new NavViewCore.Observations.SpeedObservation(mhi.ActualSystemTime, mhi.TrueWindSpeed));
            }

            if (mhi.TrueWindSpeed.IsValid)
            {
                // The vector observations need both speed and direction. If either is invalid,
                // neither vector is published.
                if (mhi.TrueWindDirection.IsValid)
                {
                    WindVelocityHorizontalDataSource.Publish(
                        new NavViewCore.Observations.VelocityHorizontalObservation(mhi.ActualSystemTime, mhi.TrueWindSpeed,
                            mhi.TrueWindDirection));
                    LinearVelocityDataSource.Publish(
                        new NavViewCore.Observations.LinearVelocityObservation(mhi.ActualSystemTime, mhi.TrueWindSpeed,
                            mhi.TrueWindDirection));
                }
               
            }
        }

      }

    /// <summary>
    /// DataSource for processing the relative wind.
    /// </summary>
    internal class RelativeWindDataSource : WindDataSource
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">The source name.</param>
        /// <param name="configSerializer">A serializer for configuration (optional).</param>
        /// <param name="dataSentenceType">The type of data sentence expected (optional).</param>
        public RelativeWindDataSource(ElleVo.Common.Interfaces.IUniqueName source, ElleVo.Common.Interfaces.IXSerializable configSerializer = null, Type dataSentenceType = null) : base(source, configSerializer, dataSentenceType)
        {
        }

      
        /// <summary>
        /// Publish the results of the decode.
        /// </summary>
        /// <param name="mhi">The results from the decode.</param>
        public void Publish(MhiNavGpsDataSentence mhi)
        {
            // Relative wind statuses are published on every sentence, regardless of whether the
            // wind values are valid.
            DataStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.RelativeWindDataStatus.ToString()));
            UpdateStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.RelativeWindUpdateStatus.ToString()));

            // Unlike true wind, relative wind values are also suppressed when the data status is
            // Invalid, even if the field itself decodes as valid.
            if (mhi.RelativeWindDirection.IsValid && mhi.RelativeWindDataStatus != WindDataStatus.Invalid)
            {
                WindAngleDataSource.Publish(new NavViewCore.Observations.AngleObservation(mhi.ActualSystemTime, mhi.RelativeWindDirection));
            }

            // Speed needs its own validity plus a data status other than Invalid. Direction is not
            // required.
            if (mhi.RelativeWindSpeed.IsValid && mhi.RelativeWindDataStatus != WindDataStatus.Invalid)
            {
                WindSpeedDataSource.Publish(new NavViewCore.Observations.SpeedObservation(mhi.ActualSystemTime, mhi.RelativeWindSpeed));
            }

            if (mhi.RelativeWindSpeed.IsValid)
            {
                // The data status check here repeats the one above, so a status of Invalid
                // suppresses the vectors even when speed and direction are both valid.
                if (mhi.RelativeWindDirection.IsValid && mhi.RelativeWindDataStatus != WindDataStatus.Invalid)
                {
                    WindVelocityHorizontalDataSource.Publish(
                        new NavViewCore.Observations.VelocityHorizontalObservation(mhi.ActualSystemTime, mhi.RelativeWindSpeed,
                            mhi.RelativeWindDirection));
                    LinearVelocityDataSource.Publish(
                        new NavViewCore.Observations.LinearVelocityObservation(mhi.ActualSystemTime, mhi.RelativeWindSpeed,
                            mhi.RelativeWindDirection));
                }
                
            }
        }


        
    }



    /// <summary>
    /// Process variable to capture Attitude data, in particular the heading.
    /// </summary>
    internal class AttitudeDataSource : NavViewCore.Observations.DataSource
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="source">The source name</param>
        /// <param name="configSerializer">Serializer for a11 configuration</param>
        public AttitudeDataSource(ElleVo.Common.Interfaces.IUniqueName source,
            ElleVo.Common.Interfaces.IXSerializable configSerializer = null, Type dataSentenceType = null) : base(source, configSerializer, dataSentenceType)
        {
            // The selection and status strings are children of this source, so their names are
            // scoped under "Attitude".
            GyroSelectionDataSource = AddChild<NavViewCore.Observations.StringObservation>("GyroSelection", "Gyro Selection");
            CompassDataStatusDataSource = AddChild<NavViewCore.Observations.StringObservation>("CompassDataStatus", "Compass Data Status");
           HeadingObservationDataSource = AddChild<NavViewCore.Observations.HeadingObservation>("HeadingObservation", "Heading");
           PitchRollObservationDataSource = AddChild<NavViewCore.Observations.PitchRollObservation>("PitchRoll", "Pitch-Roll");

        }
        
        /// <summary>
        /// The Gyro selection.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.StringObservation> GyroSelectionDataSource
        {
            get;
            private set;
        }

        /// <summary>
        /// The compass data status.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.StringObservation> CompassDataStatusDataSource
        {
            get;
            private set;
        }


        /// <summary>
        /// Heading DataSource.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.HeadingObservation> HeadingObservationDataSource { get; private set; }

        /// <summary>
        /// PitchRoll DataSource.
        /// </summary>
        public NavViewCore.Observations.DataSource<NavViewCore.Observations.PitchRollObservation> PitchRollObservationDataSource { get; private set; }
       
       
        /// <summary>
        /// Publish the results of the decode.
        /// </summary>
        /// <param name="mhi">The results from the decode.</param>
        public void Publish(MhiNavGpsDataSentence mhi)
        {
            // The gyro selection and compass status are published on every sentence, even when the
            // heading is invalid.
            GyroSelectionDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.GyroSelected.ToString()));
            CompassDataStatusDataSource.Publish(new NavViewCore.Observations.StringObservation(mhi.ActualSystemTime, mhi.CompassDataStatus.ToString()));


            // An invalid heading publishes nothing, so the last heading remains for subscribers.
            if (mhi.Heading.IsValid)
            {
                HeadingObservationDataSource.Publish(new NavViewCore.Observations.HeadingObservation(mhi.ActualSystemTime, mhi.Heading));
            }

            // Pitch and roll are published as a single observation, so both must be valid. A valid
            // pitch with an invalid roll publishes neither.
            if (mhi.Pitch.IsValid && mhi.Roll.IsValid)
            {
                PitchRollObservationDataSource.Publish(new NavViewCore.Observations.PitchRollObservation(mhi.ActualSystemTime, mhi.Pitch, mhi.Roll));
            }
        }

      
    }


}
