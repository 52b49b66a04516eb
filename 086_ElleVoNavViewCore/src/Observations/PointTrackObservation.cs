/*
 * Stores one time-stamped point position as a range, a bearing and north, east and elevation
 * differences. The constructor passes each value through its unit type's constructor. The
 * DisplayName attributes set the labels for the three difference properties, and GetViewModel
 * wraps the instance in PointTrackObservationViewModel.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ElleVo.NavViewCore.Observations
{
    [DataContract]
    [DisplayName("Point Track")]
    public class PointTrackObservation : Observation
    {
        public PointTrackObservation(TimeSpan systemTime, Length range, Angle bearing, Length deltaNorth, Length deltaEast, Length deltaElevation) 
            : base(systemTime)
        {
            // Nothing checks that the three differences agree with Range and Bearing. All five
            // values are stored independently and remain settable.
            Range = new Length(range);
            Bearing = new Angle(bearing);
            DeltaNorth = new Length(deltaNorth);
            DeltaEast = new Length(deltaEast);
            DeltaElevation = new Length(deltaElevation);
        }

        public override string DisplayName
        {
            get { return Strings.PointTrack; }
        }

        public Length Range { get; set;}

        public Angle Bearing { get; set; }

        [DisplayName("Delta North")]
        public Length DeltaNorth { get; set; }

        [DisplayName("Delta East")]
        public Length DeltaEast { get; set; }

        [DisplayName("Delta Elevation")]
        public Length DeltaElevation { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new PointTrackObservationViewModel(this);
        }
    }
}
