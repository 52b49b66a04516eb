/*
 * Stores one time-stamped result of tracking against a line: a range and a bearing together with
 * along-line and off-line distances. All four values come from the constructor, pass through their
 * unit constructors and remain settable, and GetViewModel wraps the instance for display.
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
    [DisplayName("Segment Track")]
    public class SegmentTrackObservation : Observation
    {
        public SegmentTrackObservation(TimeSpan systemTime, Length range, Angle bearing, Length alongLine, Length offLine) 
            : base(systemTime)
        {
            Range = new Length(range);
            Bearing = new Angle(bearing);
            AlongLine = new Length(alongLine);
            OffLine = new Length(offLine);
        }

        public override string DisplayName
        {
            get { return Strings.SegmentTrack; }
        }

        /// <summary>
        /// None of these properties has a DisplayName attribute, so property descriptors report
        /// their plain property names.
        /// </summary>
        public Length Range { get; set; }

        public Angle Bearing { get; set; }

        public Length AlongLine { get; set; }

        public Length OffLine { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new SegmentTrackObservationViewModel(this);
        }
    }
}
