/*
 * Turns one already-split CMR2 $ROV sentence into typed values, stamped with the system time
 * passed to the base DataSentence. Each field is read by its Fields position through the Helpers
 * extension methods. Angles are always parsed as degrees, each length uses the unit that
 * CMR2Config sets for that field, and the signal and error fields stay plain doubles. An empty or
 * non-numeric field gives an Invalid value or NaN rather than an exception, so only an array that
 * is too short stops construction.
 */
using System;

using ElleVo.Common.Units;
using ElleVo.IO.Rov.CMR2.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.CMR2.Models
{
    internal class CMR2DataSentence : DataSentence
    {
        public CMR2DataSentence(TimeSpan systemTime, string[] split, CMR2Config config)
            : base(systemTime)
        {
            // Arrays with fewer than 16 items are rejected here, before any field is indexed.
            if (split.Length < 16)
            {
                throw new ArgumentException("CMR2 $ROV message is too short");
            }

            this.VehicleRoll = split.GetAngle(Fields.VehicleRoll);
            this.VehiclePitch = split.GetAngle(Fields.VehiclePitch);
            this.VehicleHeading = split.GetAngle(Fields.VehicleHeading);
            // The raw number is taken as already being in the configured unit, so a field text of
            // "2.5" becomes Length.FromUnit(2.5, config.JetPortBurialDepthUnit), and a change to
            // the config changes how later sentences are read.
            this.JetPortBurialDepth = split.GetLength(Fields.JetPortBurialDepth, config.JetPortBurialDepthUnit);
            this.CableTrackerDoB = split.GetLength(Fields.CableTrackerDoB, config.CableTrackerDoBUnit);
            this.CableTrackerHorizOffset = split.GetLength(Fields.CableTrackerHorizOffset, config.CableTrackerHorizOffsetUnit);
            this.CableTrackerVertOffset = split.GetLength(Fields.CableTrackerVertOffset, config.CableTrackerVertOffsetUnit);
            this.CableTrackerAltitude = split.GetLength(Fields.CableTrackerAltitude, config.CableTrackerAltitudeUnit);
            this.VehicleBurialDepth = split.GetLength(Fields.VehicleBurialDepth, config.VehicleBurialDepthUnit);
            // The signal levels and the error code are kept as unitless doubles, and an empty
            // field becomes double.NaN.
            this.CableTrackerSignal1 = split.GetDouble(Fields.CableTrackerSignal1);
            this.CableTrackerSignal2 = split.GetDouble(Fields.CableTrackerSignal2);
            this.CableTrackerSignal3 = split.GetDouble(Fields.CableTrackerSignal3);
            this.CableTrackerSignal4 = split.GetDouble(Fields.CableTrackerSignal4);
            this.CableTrackerErrorCode = split.GetDouble(Fields.CableTrackerErrorCode);
            this.VehicleDepth = split.GetLength(Fields.VehicleDepth, config.VehicleDepthUnit);
        }

        public Angle VehicleRoll { get; private set; }

        public Angle VehiclePitch { get; private set; }

        public Angle VehicleHeading { get; private set; }

        public Length JetPortBurialDepth { get; private set; }

        public Length CableTrackerDoB { get; private set; }

        public Length CableTrackerHorizOffset { get; private set; }

        public Length CableTrackerVertOffset { get; private set; }

        public Length CableTrackerAltitude { get; private set; }

        public Length VehicleBurialDepth { get; private set; }

        public double CableTrackerSignal1 { get; private set; }

        public double CableTrackerSignal2 { get; private set; }

        public double CableTrackerSignal3 { get; private set; }

        public double CableTrackerSignal4 { get; private set; }

        public double CableTrackerErrorCode { get; private set; }

        public Length VehicleDepth { get; private set; }

        /// <summary>
        /// Each read of this property builds a new CMR2SentenceViewModel around this sentence.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new CMR2SentenceViewModel(this);
    }
}
