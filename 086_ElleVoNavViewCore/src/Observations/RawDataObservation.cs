/*
 * Holds a slice of a byte buffer, given as the array plus an offset and a count, stamped with a
 * system time.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using LocalizedResources;

    /// <summary>
    /// An observation of raw data
    /// </summary>
    [DisplayName("Raw Data")]
    public class RawDataObservation : Observation
    {
        public RawDataObservation(TimeSpan systemTime, byte[] data, int offset, int count)
            : base(systemTime)
        {
            // The array is kept by reference, so later writes to it by the caller show through
            // Data.
            Data = data;
            Offset = offset;
            Count = count;
        }

        public override string DisplayName { get { return Strings.String; } }

        /// <summary>
        /// The data.
        /// </summary>
        public byte[] Data { get; private set; }

        public int Offset { get; }

        public int Count { get; }
    }
}
