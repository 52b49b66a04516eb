/*
 * Represents one coordinate reference system with its area, coordinate system and datum. It also
 * holds self-references for a base geographic CRS and for the horizontal and vertical parts of a
 * compound CRS. Operations are reached through the source and target collections. The kind text is
 * translated to CoordinateReferenceSystemKind by an exact switch over the string constants
 * declared at the end of the class.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_coordinatereferencesystem
    {
        /// <summary>
        /// Every collection side of the self-references and operation links begins as an empty set,
        /// so a new CRS can gather members before it is saved.
        /// </summary>
        public epsg_coordinatereferencesystem()
        {
            this.epsg_coordinatereferencesystems_cmpd_horizcrs = new HashSet<epsg_coordinatereferencesystem>();
            this.epsg_coordinatereferencesystems_cmpd_vertcrs = new HashSet<epsg_coordinatereferencesystem>();
            this.epsg_coordoperations_source_crs = new HashSet<epsg_coordoperation>();
            this.epsg_coordinatereferencesystems_source_geogcrs = new HashSet<epsg_coordinatereferencesystem>();
            this.epsg_coordoperations_target_crs = new HashSet<epsg_coordoperation>();
        }
    
        public int coord_ref_sys_code { get; set; }
        public string coord_ref_sys_name { get; set; }
        /// <summary>
        /// The area code is required. The other codes are nullable, so their navigation properties
        /// can be null and need a check.
        /// </summary>
        public int area_of_use_code { get; set; }
        public string coord_ref_sys_kind { get; set; }
        public Nullable<int> coord_sys_code { get; set; }
        public Nullable<int> datum_code { get; set; }
        public Nullable<int> source_geogcrs_code { get; set; }
        public Nullable<int> projection_conv_code { get; set; }
        public Nullable<int> cmpd_horizcrs_code { get; set; }
        public Nullable<int> cmpd_vertcrs_code { get; set; }
        public string crs_scope { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        /// <summary>
        /// show_crs and deprecated are stored flags that nothing in this class filters on, so
        /// callers must check deprecated themselves.
        /// </summary>
        public bool show_crs { get; set; }
        public bool deprecated { get; set; }
    
        public virtual epsg_area epsg_area { get; set; }
        public virtual ICollection<epsg_coordinatereferencesystem> epsg_coordinatereferencesystems_cmpd_horizcrs { get; set; }
        public virtual epsg_coordinatereferencesystem epsg_coordinatereferencesystem_cmpd_horiz { get; set; }
        public virtual ICollection<epsg_coordinatereferencesystem> epsg_coordinatereferencesystems_cmpd_vertcrs { get; set; }
        public virtual epsg_coordinatereferencesystem epsg_coordinatereferencesystem_cmpd_vertcrs { get; set; }
        public virtual epsg_coordinatesystem epsg_coordinatesystem { get; set; }
        public virtual epsg_datum epsg_datum { get; set; }
        public virtual ICollection<epsg_coordoperation> epsg_coordoperations_source_crs { get; set; }
        public virtual ICollection<epsg_coordinatereferencesystem> epsg_coordinatereferencesystems_source_geogcrs { get; set; }
        public virtual epsg_coordinatereferencesystem epsg_coordinatereferencesystem_source_geogcrs { get; set; }
        public virtual ICollection<epsg_coordoperation> epsg_coordoperations_target_crs { get; set; }

        /// <summary>
        /// The value is recomputed on each read. Null or unmatched text, such as Geographic 2D with
        /// a capital G, gives Unknown.
        /// </summary>
        public CoordinateReferenceSystemKind CoordinateReferenceSystemKind
        {
            get
            {
                switch (this.coord_ref_sys_kind)
                {
                    // Case labels must be compile-time constants, which the const strings below
                    // satisfy. Compound is matched against a literal instead.
                    case projected:
                        return CoordinateReferenceSystemKind.Projected;
                    case geocentric:
                        return CoordinateReferenceSystemKind.Geocentric;
                    // The stored text contains a space, geographic 2D, so a value written as
                    // geographic2D would not match.
                    case geographic2D:
                        return CoordinateReferenceSystemKind.Geographic2D;
                    case geographic3D:
                        return CoordinateReferenceSystemKind.Geographic3D;
                    case "compound":
                        return CoordinateReferenceSystemKind.Compound;
                    case engineering:
                        return CoordinateReferenceSystemKind.Engineering;
                    case vertical:
                        return CoordinateReferenceSystemKind.Vertical;
                    default:
                        return CoordinateReferenceSystemKind.Unknown;
                }
            }
        }

        /// <summary>
        /// These constants are public, so callers can compare coord_ref_sys_kind with the same text
        /// the switch uses, for example in a LINQ query. Changing one changes both.
        /// </summary>
        public const string projected = "projected";
        public const string geocentric = "geocentric";
        public const string geographic2D = "geographic 2D";
        public const string geographic3D = "geographic 3D";
        public const string engineering = "engineering";
        public const string vertical = "vertical";
    }
}
