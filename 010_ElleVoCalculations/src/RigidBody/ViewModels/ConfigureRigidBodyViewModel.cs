/*
 * Gathers the editors for each part of one rigid body config into a single screen. Seven of the
 * nine child editors come from static Create methods, and each of those queries
 * RealTimeObservationService for its own observation type during construction. Track made good and
 * angular rate are built straight from their config sections. Every child edits a section of the
 * same RigidBodyConfig, and Refresh fans out to all of them.
 */
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Commands;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels
{
    public class ConfigureRigidBodyViewModel : Screen
    {
        public ConfigureRigidBodyViewModel(RigidBodyConfig config)
        {
            Config = config;
            Geographic2DCalculation = ConfigureGeographic2DCalculationViewModel.Create(config.Geographic2DCalculation);
            ElevationCalculation = ConfigureElevationCalculationViewModel.Create(config.ElevationCalculation);
            HeadingCalculation = ConfigureHeadingCalculationViewModel.Create(config.HeadingCalculation);
            PitchRollCalculation = ConfigurePitchRollCalculationViewModel.Create(config.PitchRollCalculation);
            HeaveCalculation = ConfigureHeaveCalculationViewModel.Create(config.HeaveCalculation);

            LinearVelocityCalculation = ConfigureLinearVelocityCalculationViewModel.Create(config.LinearVelocityCalculation);

            AngularVelocityCalculation = ConfigureAngularVelocityCalculationViewModel.Create(config.AngularVelocityCalculation);

            // These two are built with a constructor and read the TrackMadeGoodConfig and
            // AngularRateConfig sections rather than a Calculation section.
            TrackMadeGoodCalculation = new ConfigureTrackMadeGoodCalculationViewModel(config.TrackMadeGoodConfig);

            AngularRateCalculation = new ConfigureAngularRateCalculationViewModel(config.AngularRateConfig);
        }

        public RigidBodyConfig Config { get; }

        public string Name
        {
            // Reads and writes the config's name directly, and the setter raises no change
            // notification here.
            get => Config.Name;
            set => Config.Name = value;
        }

        public ConfigureGeographic2DCalculationViewModel Geographic2DCalculation { get; }

        public ConfigureElevationCalculationViewModel ElevationCalculation { get; }

        public ConfigureHeadingCalculationViewModel HeadingCalculation { get; }

        public ConfigurePitchRollCalculationViewModel PitchRollCalculation { get; }

        public ConfigureHeaveCalculationViewModel HeaveCalculation { get; }

        public ConfigureLinearVelocityCalculationViewModel LinearVelocityCalculation { get; }

        public ConfigureAngularVelocityCalculationViewModel AngularVelocityCalculation { get; }

        public ConfigureTrackMadeGoodCalculationViewModel TrackMadeGoodCalculation { get; }

        public ConfigureAngularRateCalculationViewModel AngularRateCalculation { get; }


        /// <summary>
        /// Refreshes all nine child editors and then this screen; the saveable host calls this
        /// after SaveChanges so bindings show the saved values.
        /// </summary>
        public override void Refresh()
        {
            Geographic2DCalculation.Refresh();
            ElevationCalculation.Refresh();
            HeadingCalculation.Refresh();
            PitchRollCalculation.Refresh();
            LinearVelocityCalculation.Refresh();
            AngularVelocityCalculation.Refresh();
            TrackMadeGoodCalculation.Refresh();
            AngularRateCalculation.Refresh();
            HeaveCalculation.Refresh();
            base.Refresh();
        }
    }
}
