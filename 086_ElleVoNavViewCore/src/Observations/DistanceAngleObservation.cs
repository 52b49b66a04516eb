/*
 * Pairs a Length distance and an Angle under one system time. It provides a localized display name
 * and a view model for display.
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;
using ObservationViewModel = ElleVo.NavViewCore.Observations.ViewModels.ObservationViewModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("Distance/Angle")]
    public class DistanceAngleObservation : Observation
    {

        public DistanceAngleObservation(TimeSpan systemTime, Length distance, Angle angle)
            : base(systemTime)
        {
            Distance = distance;
            Angle = angle;
        }

        public override string DisplayName => LocalizedResources.Strings.DistanceAngle;
        /// <summary>
        /// Both values are set only by the constructor; the private setters keep them fixed from
        /// outside the class afterwards.
        /// </summary>
        public Length Distance { get; private set; }
        public Angle Angle { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new DistanceAngleObservationViewModel(this);
        }
    }
}
