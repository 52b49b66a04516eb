using System;

namespace ElleVo.IODevice
{
    /// <summary>
    /// Provides information about the original source of raw data captured by the streaming
    /// recorder.
    /// </summary>
    public class RawDataSource
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid SourceId { get; set; }

        /// <summary>
        /// Gets or sets the name of the <see cref="Type"/> of the source providing the raw data.
        /// </summary>
        /// <value>
        /// The name of the <see cref="Type" />.
        /// </value>
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets the descriptive name of the source of the raw data.
        /// </summary>
        /// <value>
        /// The name of the raw data source.
        /// </value>
        public string Name { get; set; }
    }
}
