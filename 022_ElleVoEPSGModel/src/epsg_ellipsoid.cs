/*
 * Describes an ellipsoid by its semi-major axis, unit and shape, with the datums that use it.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_ellipsoid
    {
        public epsg_ellipsoid()
        {
            this.epsg_datums = new HashSet<epsg_datum>();
        }
    
        public int ellipsoid_code { get; set; }
        public string ellipsoid_name { get; set; }
        /// <summary>
        /// The semi-major axis is required, while inverse flattening and semi-minor axis are both
        /// nullable. Code that reads the shape must handle either of them, or both, being null.
        /// </summary>
        public double semi_major_axis { get; set; }
        public int uom_code { get; set; }
        public Nullable<double> inv_flattening { get; set; }
        public Nullable<double> semi_minor_axis { get; set; }
        /// <summary>
        /// This is stored as a short rather than a bool, and this class does not interpret its
        /// values.
        /// </summary>
        public short ellipsoid_shape { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
    
        public virtual ICollection<epsg_datum> epsg_datums { get; set; }
        public virtual epsg_unitofmeasure epsg_unitofmeasure { get; set; }
    }
}
