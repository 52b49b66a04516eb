/*
 * Plain holder of descriptive dataset metadata: creator, publisher and contributor details,
 * geospatial bounds, time coverage and vocabulary fields. All of it is public auto-properties,
 * with no logic, validation or defaults beyond those of their types.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.AdcpProfiler.Models
{
    class GlobalAttributes
    {
        public string Acknowledgement { get; set; }
        public string CdmDataType { get; set; }
        public string Comment { get; set; }
        public string ContributorName { get; set; }
        public string ContributorRole { get; set; }
        public string Conventions { get; set; }
        public string CreatorEmail { get; set; }
        public string CreatorInstitution { get; set; }
        public string CreatorName { get; set; }
        public string CreatorType { get; set; }
        public string CreatorUrl { get; set; }
        /// <summary>
        /// These dates are plain DateTime values and no Kind is set here, so whether they are UTC
        /// depends on whoever assigns them.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public DateTime DateIssued { get; set; }
        public DateTime DataMetadataModified { get; set; }
        public DateTime DateModified { get; set; }
        public string FeatureType { get; set; }
        public string GeospatialBounds { get; set; }
        /// <summary>
        /// The CRS fields are integers and stay 0 until assigned.
        /// </summary>
        public int GeospatialBoundsCrs { get; set; }
        public int GeospatialBoundsVerticalCrs { get; set; }
        /// <summary>
        /// The bounds use the Latitude, Longitude and Length types from ElleVo.Common.Units rather
        /// than raw numbers. Only a vertical maximum is held, with no matching minimum.
        /// </summary>
        public Latitude GeospatialLatMin { get; set; }
        public Latitude GeospatialLatMax { get; set; }
        public Longitude GeospatialLonMin { get; set; }
        public Longitude GeospatialLonMax { get; set; }
        public Length GeospatialVerticalMax { get; set; }
        public string History { get; set; }
        /// <summary>
        /// This Id is an int, unlike the Guid ids used by profiles elsewhere.
        /// </summary>
        public int Id { get; set; }
        public string Institution { get; set; }
        public string Instrument { get; set; }
        public string InstrumentVocabulary { get; set; }
        public string Keywords { get; set; }
        public string KeywordsVocabulary { get; set; }
        public string MetadataLink { get; set; }
        public string NamingAuthority { get; set; }
        public string Platform { get; set; }
        public string PlatformVocabulary { get; set; }
        public string ProcessingLevel { get; set; }
        public string ProductVersion { get; set; }
        public string Program { get; set; }
        public string Project { get; set; }
        public string PublisherEmail { get; set; }
        public string PublisherInstitution { get; set; }
        public string PublisherName { get; set; }
        public string PublisherType { get; set; }
        public string PublisherUrl { get; set; }
        public string References { get; set; }
        public string Source { get; set; }
        public string StandardNameVocabulary { get; set; }
        public string Summary { get; set; }
        /// <summary>
        /// Time coverage is held as doubles, not DateTime like the date fields above, and nothing
        /// here fixes its unit or starting point.
        /// </summary>
        public double TimeCoverageStart { get; set; }
        public double TimeCoverageEnd { get; set; }
        public string Title { get; set; }
    }
}
