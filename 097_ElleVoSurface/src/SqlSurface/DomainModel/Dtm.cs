using Newtonsoft.Json;
using System;
using System.Data.Entity.Spatial;

namespace ElleVo.Surface.SqlSurface.DomainModel
{
    /// <summary>
    /// Represents an dtm container
    /// </summary>
    public class Dtm
    {
        /// <summary>
        /// Primary key is autonumber
        /// </summary>
        /// <value>The id.</value>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the unique id.
        /// </summary>
        /// <value>The unique id.</value>
        public Guid UniqueId { get; set; }


        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Approx distance between points
        /// </summary>
        /// <value>The grid spacing.</value>
        public double GridSpacing { get; set; }

        /// <summary>
        /// Gets or sets the horz SRID.
        /// </summary>
        /// <value>The horz SRID.</value>
        public int HorzSRID { get; set; }

        /// <summary>
        /// Gets or sets the vert SRID.
        /// </summary>
        /// <value>The vert SRID.</value>
        public int VertSRID { get; set; }

        /// <summary>
        /// Gets or sets the extents local.
        /// </summary>
        /// <value>The extents local.</value>
        [JsonIgnore]
        public DbGeometry ExtentsLocal { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is used.
        /// </summary>
        /// <value><c>true</c> if this instance is used; otherwise, <c>false</c>.</value>
        public bool IsUsed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is displayed.
        /// </summary>
        /// <value><c>true</c> if this instance is displayed; otherwise, <c>false</c>.</value>
        public bool Display { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <value>The priority.</value>
        public int Priority { get; set; }

        /// <summary>
        /// Get accuracy 
        /// </summary>
        /// <value>The accuracy.</value>
        public double Accuracy { get; set; }

        /// <summary>
        /// Gets or sets the num points.
        /// </summary>
        /// <value>The num points.</value>
        public int NumPoints { get; set; }


        /// <summary>
        /// Bounds
        /// </summary>
        /// <value>The minimum x.</value>
        public double MinX { get; set; }
        /// <summary>
        /// Gets or sets the maximum x.
        /// </summary>
        /// <value>The maximum x.</value>
        public double MaxX { get; set; }
        /// <summary>
        /// Gets or sets the minimum y.
        /// </summary>
        /// <value>The minimum y.</value>
        public double MinY { get; set; }
        /// <summary>
        /// Gets or sets the maximum y.
        /// </summary>
        /// <value>The maximum y.</value>
        public double MaxY { get; set; }
        /// <summary>
        /// Gets or sets the minimum z.
        /// </summary>
        /// <value>The minimum z.</value>
        public double MinZ { get; set; }
        /// <summary>
        /// Gets or sets the maximum z.
        /// </summary>
        /// <value>The maximum z.</value>
        public double MaxZ { get; set; }  

        /// <summary>
        /// Gets or sets the revision date.
        /// </summary>
        /// <value>The revision date.</value>
        public DateTime RevisionDate { get; set; }


        /// <summary>
        /// Gets or sets the grid data.
        /// </summary>
        /// <value>The grid data.</value>
        [JsonIgnore]
        public byte[] GridData { get; set; }


        /// <summary>
        /// Gets the name of the point table.
        /// </summary>
        /// <value>The name of the point table.</value>
        [JsonIgnore]
        public string PointTableName
        {
            // Each stored model has its own point table named after its Id, e.g. Id 12 gives
            // "Points_12"; the name only means something once the entity has been saved and Id is
            // set.
            get { return $"Points_{this.Id}"; }
        }

        /// <summary>
        /// Gets the name of the spatial index.
        /// </summary>
        /// <value>The name of the spatial index.</value>
        [JsonIgnore]
        public string SpatialIndexName
        {
            // Built on the table name, so Id 12 gives "IDX_Points_12"; both names change if Id
            // changes.
            get { return $"IDX_{this.PointTableName}"; }
        }
    }
}
