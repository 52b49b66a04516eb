/*
 * Exposes one station's name, accepted epoch count and progress toward the control's auto-stop
 * count for monitoring. Update re-raises notifications for every property so the computed values
 * are re-read.
 */
using ElleVo.Common.ViewModel;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public class StationDataMonitoringViewModel : BindableObject
    {
        private readonly StationData station;
        private readonly UsblCalibrationControl control;

        public StationDataMonitoringViewModel(StationData station, UsblCalibrationControl calControl)
        {
            this.station = station;
            control = calControl;
        }

        public StationData Station => station;

        public string Name => station.Name;

        public int NumberOfAcceptedObservations => station.NumberOfEpochs;

        public double? PercentComplete
        {
            get
            {
                // Progress has no meaning without auto-stop, so it becomes null and the string
                // shows "--".
                if (control.ControlConfig.AutoStop == false) { return null; }
                // Uses floating-point division. For example, 30 accepted epochs with an auto-stop
                // count of 120 gives 25, shown as "25.0%".
                return 100d * NumberOfAcceptedObservations / control.ControlConfig.AutoStopCount;
            }
        }

        public string PercentCompleteString => PercentComplete.HasValue ? $"{PercentComplete.Value:0.0}%" : "--";

        public int? AutoStopCount => control.ControlConfig.AutoStopCount;

        public void Update()
        {
            Refresh();
        }
    }
}
