/*
 * Holds one timestamped scan as three lists (X offsets, Y offsets and integer values) plus a scale
 * factor. It overrides neither DisplayName nor GetViewModel.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Common.Units;

    /// <summary>
    /// An observation of 2d laser scan data
    /// </summary>
    [DisplayName("Linear Scan Data")]
    public class LinearScanDataObservation : Observation
    {
        public LinearScanDataObservation(TimeSpan systemTime, Scale scaleFactor, IList<Length> xOffsets, IList<Length> yOffsets, IList<int> values)
            : base(systemTime)
        {
            ScaleFactor = scaleFactor;
            XOffsets = xOffsets;
            YOffsets = yOffsets;
            // The lists are stored as the caller passed them, by reference, with no check of their
            // lengths or for null.
            Values = values;
        }

        public Scale ScaleFactor { get; private set; }

        [Browsable(false)]
        public IList<Length> XOffsets { get; private set; }

        [Browsable(false)]
        public IList<Length> YOffsets { get; private set; }

        [Browsable(false)]
        public IList<int> Values { get; private set; }
    }
}
