using System;

namespace ElleVo.IODevice
{
    /// <summary>
    /// Provides information for the <see cref="IRawFilePlayer.RawDataRead"/> event.
    /// </summary>
    public class RawDataEventArgs : EventArgs
    {
        /// <summary>
        /// Initialzes a new instance of the <see cref="RawDataEventArgs"/> with the
        /// specified payload.
        /// </summary>
        /// <param name="sourceId">The source of the raw data.</param>
        /// <param name="sysTime">The synchronized system tick count when the data were captured.</param>
        /// <param name="utcTime">The UTC timestamp of when the data were captured.</param>
        /// <param name="data">The raw data captured.</param>
        public RawDataEventArgs(Guid sourceId, TimeSpan sysTime, DateTime utcTime, byte[] data)
        {
            // The data array is stored by reference, so later changes by the caller show through
            // in this event.
            SourceId = sourceId;
            SysTime = sysTime;
            UtcTime = utcTime;
            Data = data;
        }

        /// <summary>
        /// Gets or sets the unique identifier of the data source.
        /// </summary>
        /// <value>
        /// The unique identifier of the data source.
        /// </value>
        public Guid SourceId { get; set; }

        /// <summary>
        /// Gets or sets the synchronized system tick timestamp of the data capture.
        /// </summary>
        /// <value>
        /// The time this object was captured in ticks fom the dynamic operating system environment.
        /// </value>
        public TimeSpan SysTime { get; set; }

        /// <summary>
        /// Gets or sets the UTC timestamp for the data capture.
        /// </summary>
        /// <value>
        /// The UTC timestamp for this object.
        /// </value>
        public DateTime UtcTime { get; set; }

        /// <summary>
        /// Gets or sets the raw input device data.
        /// </summary>
        /// <value>
        /// The raw device data array.
        /// </value>
        public byte[] Data { get; set; }

        /// <summary>
        /// Returns a <see cref="string"/> representation of the current <see cref="RawDataEventArgs"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> representation of the current <see cref="RawDataEventArgs"/>.
        /// </returns>
        public override string ToString()
        {
            // A TimeSpan custom format needs escaped separators, and hh excludes whole days. For
            // example, a SysTime of 1 h 2 min 3.45 s prints as 01:02.03.45. Data is decoded as
            // UTF-8, so a null Data throws ArgumentNullException.
            return string.Format("{0}: {1:hh\\:mm\\.ss\\.ff}, {2:HH:mm.ss.ff}, {3}", SourceId, SysTime, UtcTime,
                System.Text.Encoding.UTF8.GetString(Data));
        }
    }
}
