/*
 * Supplies the status panel for a route-distance trigger calculation. The base class calls
 * UpdateData. When the calculation's State has changed, UpdateData stores it and raises a blanket
 * change notification, and every property then derives its value from that stored state. Missing
 * position, velocity or acceleration observations show as the Invalid value of their unit type, or
 * "--" for data age.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Trigger.ViewModels
{
    internal class StatusOfRouteDistanceTriggerCalculationViewModel : RealTimeUIViewModelBase
    {
        /// <summary>
        /// Starting from CalculationState.Invalid gives the getters a state to read before the
        /// first UpdateData.
        /// </summary>
        private CalculationState calculationState = CalculationState.Invalid;
        private RouteDistanceTriggerCalc _calculation;

        public StatusOfRouteDistanceTriggerCalculationViewModel(RouteDistanceTriggerCalc calculation)
        {
            _calculation = calculation;
        }

        public Geographic2D CurrentPosition =>
            calculationState?.Geographic2DObservation?.Geographic2D ?? Geographic2D.Invalid;

        public string DataAge => calculationState.Geographic2DObservation?.Age.ToAgeSecondsString() ?? "--";

        /// <summary>
        /// HasFlag with a combined mask is true only when both bits are set. Position alone is not
        /// enough.
        /// </summary>
        public bool InputValid => calculationState.CalculationStateFlags.HasFlag(
                                      CalculationStateFlags.Geographic2DValid |
                                      CalculationStateFlags.LinearVelocityValid);

        public Speed VelocityX => calculationState?.LinearVelocityObservation?.XVelocity ?? Speed.Invalid;

        public Speed VelocityY => calculationState?.LinearVelocityObservation?.YVelocity ?? Speed.Invalid;

        public LinearAcceleration AccelerationX =>
            calculationState?.LinearAccelerationObservation?.XAcceleration ?? LinearAcceleration.Invalid;

        public LinearAcceleration AccelerationY =>
            calculationState?.LinearAccelerationObservation?.YAcceleration ?? LinearAcceleration.Invalid;

        public string DistanceType => _calculation.Config.RouteDistanceType.ToString();

        public Length CurrentKp => calculationState.CurrentKp;

        public Length NextPublishKp => calculationState.NextKpToPublish;

        public DateTime TimeOfNextPublish => calculationState.EstimatedTimeOfNextPublish;

        /// <summary>
        /// Time values are worked out against TimeController.UtcNow when the getter is read, so
        /// they reflect the moment the binding last refreshed.
        /// </summary>
        public TimeSpan TimeToNext => TimeOfNextPublish - TimeController.UtcNow;

        public DateTime TimeOfLastPublish => calculationState.LastPublishTimeUtc;

        public TimeSpan TimeSince => TimeController.UtcNow - TimeOfLastPublish;

        /// <summary>
        /// The distance is the next publish KP minus the current KP. For example, 1500 m minus 1420
        /// m gives 80 m.
        /// </summary>
        public Length DistanceToNext => NextPublishKp - CurrentKp;

        public string LineName => calculationState.LineName;

        public Angle LineBearing => calculationState.LineBearing;

        public Speed SpeedAlongLine => calculationState.SpeedAlongLine;

        protected override void UpdateData()
        {
            // An unchanged state raises nothing. The empty property name makes bindings re-read
            // every property, including the time-based ones.
            if (calculationState == _calculation.State) return;
            calculationState = _calculation.State;
            RaisePropertyChanged(string.Empty);
        }
    }
}
