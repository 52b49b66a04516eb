using ElleVo.Common.Interfaces;

namespace ElleVo.IODevice
{
    /// <summary>
    /// The RawRecordingStrategyFactory is used to create and customize the factory used to
    /// create specific raw recording strategies.
    /// </summary>
    public static class RawRecordingStrategyFactory
    {
        /// <summary>Creates a new <see cref="IRawRecordingStrategy" />.</summary>
        /// <param name="ioStrategy">The I/o strategy used to capture raw input data.</param>
        /// <param name="format">The raw data file format.</param>
        /// <returns>
        /// The raw recording strategy which was created.
        /// </returns>
        public static IRawRecordingStrategy Create(IoStrategy ioStrategy, RawFileFormat format = RawFileFormat.Raw4dn)
        {
            // Always returns a new strategy, with Raw4dn as the default format. A null ioStrategy
            // throws ArgumentNullException from the constructor.
            return new RawRecordingStrategy(ioStrategy, format);
        }
    }
}
