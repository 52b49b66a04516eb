/*
 * Holds one timestamped 2D scan as a start angle, an angular step, a length unit, a scale factor
 * and a list of raw ushort values, and supplies a view model to display them.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Common.Units;
    using LocalizedResources;
    using ViewModels;

    /// <summary>
    /// An observation of 2d laser scan data
    /// </summary>
    [DisplayName("Scan Data")]
    public class ScanDataObservation : Observation
    {
        public ScanDataObservation(TimeSpan systemTime, Angle startAngle, Angle step, LengthUnit units, Scale scaleFactor, IList<ushort> values)
            : base(systemTime)
        {
            StartAngle = startAngle;
            Step = step;
            ValueUnits = units;
            ScaleFactor = scaleFactor;
            Values = values;
        }

        public override string DisplayName { get { return Strings.ScanData2D; } }

        /// <summary>
        /// ScanCounter is the only property that can change after construction. No constructor sets
        /// it, so it stays 0 unless assigned.
        /// </summary>
        public int ScanCounter { get; set; }

        public Angle StartAngle { get; private set; }

        public Angle Step { get; private set; }

        [Browsable(false)]
        public LengthUnit ValueUnits { get; private set; }

        public Scale ScaleFactor { get; private set; }

        /// <summary>
        /// The values list is kept as passed, by reference.
        /// </summary>
        [Browsable(false)]
        public IList<ushort> Values { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new ScanDataObservationViewModel(this);
        }
    }
}
