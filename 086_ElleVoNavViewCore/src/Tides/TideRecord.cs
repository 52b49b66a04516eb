using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ElleVo.Common.Units;


// ReSharper disable once CheckNamespace

namespace ElleVo.NavViewCore.Tides
{
    /// <summary>
    /// A Tide Record.
    /// </summary>
    public class TideRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TideRecord"/> class.
        /// </summary>
        public TideRecord()
        {
            TideRecordGuid = Guid.NewGuid();
            // Built from the ticks so the stored value is marked as UTC.
            DateTime = new DateTime(DateTime.UtcNow.Ticks, DateTimeKind.Utc);
            // Assigning Tide stores its metre value in TideInMeters, the only mapped column for
            // the tide.
            Tide = Length.FromDepth(0);
        }

        /// <summary>
        /// Gets or sets the tide record identifier (primary key).
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [Key]
        public int TideRecordId { get; set; }

        /// <summary>
        /// Gets or sets the tide record unique identifier, a Guid.
        /// </summary>
        /// <value>
        /// The tide record GUID.
        /// </value>
        public Guid TideRecordGuid { get; set; }

        /// <summary>
        /// Gets or sets the date time.
        /// </summary>
        /// <value>
        /// The date time.
        /// </value>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Gets or sets the tide in meters.
        /// </summary>
        /// <value>
        /// The tide.
        /// </value>
        public double TideInMeters { get; set; }

        /// <summary>
        /// Gets or sets the tide station identifier (foreign key).
        /// </summary>
        /// <value>
        /// The tide station identifier.
        /// </value>
        public int TideStationId { get; set; }

        /// <summary>
        /// Gets or sets the tide station (navigation property).
        /// </summary>
        /// <value>
        /// The tide station.
        /// </value>
        public virtual TideStation TideStation { get; set; }

        /// <summary>
        /// Gets or sets the tide as a length.
        /// </summary>
        /// <value>
        /// The tide.
        /// </value>
        [NotMapped]
        public Length Tide { get => Length.FromMetres(TideInMeters).ToElevation(); set => TideInMeters = value.Metres; }

        /// <summary>
        /// Gets or sets the DateTime (UTC).
        /// </summary>
        /// <value>
        /// The date time UTC.
        /// </value>
        [NotMapped]
        public DateTime DateTimeUtc
        {
            // Values with no kind, as read back from storage, are taken to be UTC already; local
            // values are converted to UTC.
            get => DateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(DateTime, DateTimeKind.Utc) : DateTime.ToUniversalTime();

            // Values with no kind are marked UTC without any shift, so a local time given without
            // a kind is stored off by the UTC offset.
            set => DateTime = value.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(value, DateTimeKind.Utc) : value.ToUniversalTime();
        }
    }
}
