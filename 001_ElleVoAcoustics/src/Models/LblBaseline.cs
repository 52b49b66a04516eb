namespace ElleVo.Acoustics.Models
{
    using System;
    using ElleVo.Common.Units;

    /// <summary>
    /// The structure of an ACOMMS baseline.
    /// </summary>
    public class LblBaseline
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LblBaseline" /> class.
        /// </summary>
        public LblBaseline()
        {
            // The text fields start empty rather than null, and the quadrant starts at 1.
            this.Type = string.Empty;
            this.Status = string.Empty;
            this.Quality = string.Empty;
            this.Quadrant = 1;
        }

        /// <summary>
        /// Gets or sets the beacon the baseline starts from.
        /// </summary>
        /// <value>The from beacon.</value>
        public Beacon FromBeacon { get; set; }

        /// <summary>
        /// Gets or sets the beacon the baseline ends at.
        /// </summary>
        /// <value>The to beacon.</value>
        public Beacon ToBeacon { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier of the from element.
        /// </summary>
        public Guid FromElementId { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier of the to element.
        /// </summary>
        public Guid ToElementId { get; set; }

        /// <summary>
        /// Gets or sets the interrogator name.
        /// </summary>
        /// <value>The interrogator name.</value>
        public string FromName { get; set; }

        /// <summary>
        /// Gets or sets the name of the beacon.
        /// </summary>
        /// <value>The name of the beacon.</value>
        public string ToName { get; set; }

        /// <summary>
        /// Gets or sets the time.
        /// </summary>
        /// <value>The time.</value>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the observed.
        /// </summary>
        /// <value>The observed.</value>
        public TimeSpan Observed { get; set; }

        /// <summary>
        /// Gets or sets the sound velocity.
        /// </summary>
        /// <value>The sound velocity.</value>
        public Speed SoundVelocity { get; set; }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        /// <value>The distance.</value>
        public Length Distance { get; set; }

        /// <summary>
        /// Gets or sets the tat.
        /// </summary>
        /// <value>The turn around time.</value>
        public TimeSpan Tat { get; set; }

        /// <summary>
        /// Gets or sets the quality.
        /// </summary>
        /// <value>The quality.</value>
        public string Quality { get; set; }

        /// <summary>
        /// Gets or sets the quadrant.
        /// </summary>
        /// <value>The quadrant.</value>
        public int Quadrant { get; set; }
    }
}
