/*
 * Describes a geographic area of use with optional latitude and longitude bounds, and links to the
 * CRSs, datums and operations that reference it. It also offers two derived views of the bounds.
 * Rect turns the four bounds into a WPF rectangle in degrees, and ExtentsDescription formats them
 * as text through the Latitude and Longitude types.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    using Common.Units;

    public class epsg_area
    {
        /// <summary>
        /// Every navigation collection starts as an empty set, so code can add to it or enumerate
        /// it before anything is loaded.
        /// </summary>
        public epsg_area()
        {
            this.epsg_coordinatereferencesystems = new HashSet<epsg_coordinatereferencesystem>();
            this.epsg_datums = new HashSet<epsg_datum>();
            this.epsg_coordoperations = new HashSet<epsg_coordoperation>();
        }
    
        public int area_code { get; set; }
        public string area_name { get; set; }
        public string area_of_use { get; set; }
        /// <summary>
        /// The bounds are in degrees and are nullable, and each one is needed by Rect.
        /// </summary>
        public Nullable<double> area_south_bound_lat { get; set; }
        public Nullable<double> area_north_bound_lat { get; set; }
        public Nullable<double> area_west_bound_lon { get; set; }
        public Nullable<double> area_east_bound_lon { get; set; }
        public string area_polygon_file_ref { get; set; }
        public string iso_a2_code { get; set; }
        public string iso_a3_code { get; set; }
        public Nullable<int> iso_n_code { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
    
        public virtual ICollection<epsg_coordinatereferencesystem> epsg_coordinatereferencesystems { get; set; }
        public virtual ICollection<epsg_datum> epsg_datums { get; set; }
        public virtual ICollection<epsg_coordoperation> epsg_coordoperations { get; set; }

        public System.Windows.Rect Rect
        {
            get
            {
                // Any missing bound gives Rect.Empty rather than a partial rectangle, so callers
                // should test IsEmpty before they use the size or position.
                if (!area_south_bound_lat.HasValue) return System.Windows.Rect.Empty;
                if (!area_north_bound_lat.HasValue) return System.Windows.Rect.Empty;
                if (!area_west_bound_lon.HasValue) return System.Windows.Rect.Empty;
                if (!area_east_bound_lon.HasValue) return System.Windows.Rect.Empty;
                // Rect normalises the two corners, so west 5, north 60, east 10, south 50 gives X
                // 5, Y 50, width 5, height 10. An area crossing 180° with west 170 and east -170
                // has 360 added to east, giving X 170 and width 20.
                double east = area_east_bound_lon.Value;
                if (east < area_west_bound_lon.Value) east += 360.0;
                // X runs with longitude and Y with latitude. After Rect normalises the corners, Y
                // holds the south bound, so Rect.Top is the southern edge and Rect.Bottom the
                // northern one.
                return new System.Windows.Rect(new System.Windows.Point(area_west_bound_lon.Value, area_north_bound_lat.Value),
                                               new System.Windows.Point(east, area_south_bound_lat.Value));
            }
        }

        /// <summary>
        /// Yields south to north, then west to east, each formatted with the same pattern. How a
        /// missing bound is rendered depends on Latitude.FromDegrees and Longitude.FromDegrees.
        /// </summary>
        public string ExtentsDescription
        {
            get
            {
                Latitude north_bound = Latitude.FromDegrees(this.area_north_bound_lat);
                Latitude south_bound = Latitude.FromDegrees(this.area_south_bound_lat);
                Longitude west_bound = Longitude.FromDegrees(this.area_west_bound_lon);
                Longitude east_bound = Longitude.FromDegrees(this.area_east_bound_lon);
                return string.Format("{0} to {1} {2} to {3}",
                                     south_bound.ToString("i hh.hh°"), north_bound.ToString("i hh.hh°"), 
                                     west_bound.ToString("i hh.hh°"), east_bound.ToString("i hh.hh°"));
            }
        }
    }
}
