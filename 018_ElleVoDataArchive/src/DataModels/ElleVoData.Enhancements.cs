/*
 * Entity classes whose attributes map them to database tables: each has an integer key, and the
 * child rows point to their parents through foreign-key ids paired with navigation properties.
 * Every DateTime property stores its value only after passing it through ToKindUtc.
 * PositionFixWindow and PositionFixDataSource both tie a PositionFix and a PositionFixElement to a
 * DataSourceId, and the window adds a start and end time. Fix owns its FixImage and FixPosition
 * rows through their FixId, and each FixPosition optionally points to geographic, elevation and
 * heading observations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;


namespace ElleVo.DataArchive.DataModels
{
    /// <summary>
    /// Links a fix and one of its elements to a data source over a time span, with both bounds
    /// passed through ToKindUtc when set.
    /// </summary>
    public class PositionFixWindow
    {
        private DateTime utcStartTime;
        private DateTime utcEndTime;

        [Key]
        public Int32 Id { get; set; }

        public Int32 PositionFixId { get; set; }

        [ForeignKey("PositionFixId")]
        public virtual PositionFix PositionFix { get; set; }

        public Int32 PositionFixElementId { get; set; }

        [ForeignKey("PositionFixElementId")]
        public virtual PositionFixElement PositionFixElement { get; set; }

        public Guid DataSourceId { get; set; }

        /// <summary>
        /// datetime2 matters because a default DateTime (year 0001) lies outside SQL Server's
        /// legacy datetime range but fits datetime2, so unset times can still be saved.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime UtcStartTime
        {
            get { return utcStartTime; }
            set { utcStartTime = value.ToKindUtc(); }
        }

        [Column(TypeName = "datetime2")]
        public DateTime UtcEndTime
        {
            get { return utcEndTime; }
            set { utcEndTime = value.ToKindUtc(); }
        }
    }

    /// <summary>
    /// Holds the same three links as PositionFixWindow but without a time span.
    /// </summary>
    public class PositionFixDataSource
    {
        [Key]
        public Int32 Id { get; set; }

        public Int32 PositionFixId { get; set; }

        [ForeignKey("PositionFixId")]
        public virtual PositionFix PositionFix { get; set; }

        public Int32 PositionFixElementId { get; set; }

        [ForeignKey("PositionFixElementId")]
        public virtual PositionFixElement PositionFixElement { get; set; }

        public Guid DataSourceId { get; set; }
    }

    public class Pipelay
    {
        [Key]
        public Int32 Id { get; set; }
        public Guid PipelineId { get; set; }
        /// <summary>
        /// Nullable, so a pipelay can be rejected, accepted or not yet judged.
        /// </summary>
        public Boolean? Rejected { get; set; }
    }

    /// <summary>
    /// One joint of a pipelay, with its time, grid position, line-relative distances and payout
    /// values.
    /// </summary>
    public class PipelineJoint
    {
        private DateTime utcTime;

        [Key]
        public Int32 Id { get; set; }
        public Int32 PipelayId { get; set; }

        [ForeignKey("PipelayId")]
        public virtual Pipelay Pipelay { get; set; }

        public Int32 JointId { get; set; }
        [Column(TypeName = "datetime2")]
        public DateTime UtcTime
        {
            get { return utcTime; }
            set { utcTime = value.ToKindUtc(); }
        }
        public String Type { get; set; }
        public String State { get; set; }

        public Boolean? Rejected { get; set; }
        public String JointPositionType { get; set; }
        public Double JointLength { get; set; }

        public Double Easting { get; set; }
        public Double Northing { get; set; }
        public Double Height { get; set; }

        public Double DistanceDownLine { get; set; }
        public Double DistanceOffLine { get; set; }

        public Double Payout { get; set; }
        public Double PayoutCMinusO { get; set; }
        public Double PayoutCarryForward { get; set; }
        public Boolean Anchored { get; set; }
    }

    /// <summary>
    /// Image bytes attached to a Fix and found through FixId.
    /// </summary>
    public class FixImage
    {
        [Key]
        public Int32 Id { get; set; }

        public String Name { get; set; }

        public Int32 FixId { get; set; }

        public Fix Fix { get; set; }

        /// <summary>
        /// Maps the bytes to SQL Server's image type rather than the default binary column.
        /// </summary>
        [Column(TypeName = "image")]
        public Byte[] Data { get; set; }

        /// <summary>
        /// Has no setter, so it is worked out from Name on every read rather than stored
        /// separately.
        /// </summary>
        public String TemplateName
        {
            get
            {
                return Name.RemoveNonAlphaNumericCharacters();
            }
        }
    }

    /// <summary>
    /// A named position of a Fix whose observation links are each optional, so a position may carry
    /// any mix of them.
    /// </summary>
    public class FixPosition
    {
        [Key]
        public Int32 Id { get; set; }

        public String Name { get; set; }

        public Int32 FixId { get; set; }

        public Fix Fix { get; set; }
        
        /// <summary>
        /// Nullable because the observation is optional; it pairs with the navigation below by
        /// Entity Framework's Id-suffix convention.
        /// </summary>
        public Int32? Geographic2DObsId { get; set; }

        public virtual Geographic2DObs Geographic2DObs { get; set; }

        public Int32? ElevationObsId { get; set; }

        public virtual ElevationObs ElevationObs { get; set; }

        public Int32? HeadingObsId { get; set; }

        public virtual HeadingObs HeadingObs { get; set; }
    }

    /// <summary>
    /// A named fix with creation and modification times, an archive flag, the source and session it
    /// belongs to, and its images and positions.
    /// </summary>
    public class Fix
    {
        public Fix()
        {
        }

        [Key]
        public Int32 Id { get; set; }

        public String Name { get; set; }

        public String Description { get; set; }

        public String Attributes { get; set; }

        [Required]
        private DateTime utcTimeCreated;

        [Column(TypeName = "datetime2")]
        public DateTime UtcTimeCreated
        {
            get { return utcTimeCreated; }
            set { utcTimeCreated = value.ToKindUtc(); }
        }

        [Required]
        private DateTime utcTimeModified;

        /// <summary>
        /// Like UtcTimeCreated, this goes through ToKindUtc on set and is stored as datetime2.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime UtcTimeModified
        {
            get { return utcTimeModified; }
            set { utcTimeModified = value.ToKindUtc(); }
        }

        public Boolean Archived { get; set; }

        public Guid FixSourceId { get; set; }

        public FixSource FixSource { get; set; }

        public Int32 SessionId { get; set; }

        public Session Session { get; set; }

        /// <summary>
        /// Filled from FixImage rows whose FixId matches this fix; these lists are not created in
        /// the constructor, so they can be null until loaded or assigned.
        /// </summary>
        public List<FixImage> Images { get; set; }

        public List<FixPosition> Positions { get; set; }
    }

    /// <summary>
    /// Extra values stored beside a UsblObs row and linked to it through UsblObsId.
    /// </summary>
    public class UsblObsEx
    {
        [Key]
        public Int32 Id { get; set; }

        public Int32 UsblObsId { get; set; }

        public virtual UsblObs UsblObs { get; set; }

        private DateTime lastModified;

        [Column(TypeName = "datetime2")]
        public DateTime LastModified
        {
            get { return lastModified; }
            set { lastModified = value.ToKindUtc(); }
        }

        public Boolean? Rejected { get; set; }

        /// <summary>
        /// Nullable so a missing sigma stays distinct from a sigma of zero.
        /// </summary>
        public Double? SigmaX { get; set; }
        public Double? SigmaY { get; set; }
        public Double? SigmaZ { get; set; }
    }
}
