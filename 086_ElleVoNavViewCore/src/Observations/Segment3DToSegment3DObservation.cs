/*
 * Records a range and a bearing together with two Projected3D positions and two altitudes, stamped
 * with a system time and displayed through a segment view model.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Common.Coordinates;
    using Common.Units;
    using LocalizedResources;
    using ViewModels;
    using System;

    /// <summary>
    /// Unlike the other observations here, it is named by ObservationDescription rather than a
    /// DisplayName attribute, though DisplayName is still overridden below.
    /// </summary>
    [DataContract]
    [ObservationDescription("Segment3DToSegment3D")]
    public class Segment3DToSegment3DObservation : Observation
    {

        public Segment3DToSegment3DObservation(TimeSpan systemTime, Length range, Angle bearing,
        Projected3D s1Projected3D, Projected3D s2Projected3D, Length s1Altitude, Length s2Altitude)
            : base(systemTime)
        {
            // Each argument goes through its type's constructor that takes an instance of the same
            // type, rather than being assigned directly.
            Range = new Length(range);
            Bearing = new Angle(bearing);
            S1Projected3D = new Projected3D(s1Projected3D);
            S2Projected3D = new Projected3D(s2Projected3D);
            S1Altitude = new Length(s1Altitude);
            S2Altitude = new Length(s2Altitude);
        }

        public override string DisplayName { get { return Strings.Segment3DToSegment3D; } }

        /// <summary>
        /// All six properties have public setters, so any of them can be replaced after
        /// construction.
        /// </summary>
        public Length Range { get; set; }

        public Angle Bearing { get; set; }

        [Browsable(false)]
        [DerivedProperty]
        public Projected3D S1Projected3D { get; set; }

        [Browsable(false)]
        [DerivedProperty]
        public Projected3D S2Projected3D { get; set; }

        [DisplayName("First Point Altitude")]
        public Length S1Altitude { get; set; }

        [DisplayName("Second Point Altitude")]
        public Length S2Altitude { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new Segment3DObservationViewModel(this);
        }
    }
}
