/*
 * Holds one AdcpProfileSection: its recording time, coordinate system, orientation, depth,
 * heading, pitch and roll, plus a list of depth cells. Each depth cell carries an offset in depth
 * and four numbered values in each of four groups. AdcpProfileSectionObservation stamps a section
 * with a system time and hands itself to a new view model for display.
 */
using System;
using System.Collections.Generic;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// One cell of a profile. Each group (Vel, CM, EI, PG) has four parallel values numbered 1 to
    /// 4, with velocities as floats and the other groups as bytes.
    /// </summary>
    public class DepthCell
    {
        public float DepthOffset { get; set; }
        public float Vel1 { get; set; }
        public float Vel2 { get; set; }
        public float Vel3 { get; set; }
        public float Vel4 { get; set; }
        public byte CM1 { get; set; }
        public byte CM2 { get; set; }
        public byte CM3 { get; set; }
        public byte CM4 { get; set; }
        public byte EI1 { get; set; }
        public byte EI2 { get; set; }
        public byte EI3 { get; set; }
        public byte EI4 { get; set; }
        public byte PG1 { get; set; }
        public byte PG2 { get; set; }
        public byte PG3 { get; set; }
        public byte PG4 { get; set; }
    }

    public class AdcpProfileSection
    {
        public DateTime RecordingTime { get; set; }
        public CoordinateSystemType CoordinateSystem { get; set; }
        public Orientation Orientation { get; set; }
        public double Depth { get; set; }
        public double Heading { get; set; }
        public double Pitch { get; set; }
        public double Roll { get; set; }
        public IList<DepthCell> DepthCells { get; set; }
    }

    public class AdcpProfileSectionObservation : Observation
    {
        public AdcpProfileSectionObservation(TimeSpan systemTime, AdcpProfileSection data)
            : base(systemTime)
        {
            // Stores the section as given, with no null check.
            Data = data;
        }

        /// <summary>
        /// The private setter means only the constructor assigns it.
        /// </summary>
        public AdcpProfileSection Data { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            // A new view model is built on each call.
            return new AdcpProfileSectionObservationViewModel(this);
        }
    }
}
