/*
 * Models a datum with its type, ellipsoid, prime meridian and area, and the CRSs that use it.
 * DatumType reads and writes the stored datum_type text. It maps three known words to the enum and
 * everything else to Unknown.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;

    public class epsg_datum
    {
        public epsg_datum()
        {
            this.epsg_coordinatereferencesystems = new HashSet<epsg_coordinatereferencesystem>();
        }
    
        public int datum_code { get; set; }
        public string datum_name { get; set; }
        public string datum_type { get; set; }
        public string origin_description { get; set; }
        public string realization_epoch { get; set; }
        /// <summary>
        /// The ellipsoid and prime meridian codes are nullable, so their navigation properties may
        /// be null for some datums.
        /// </summary>
        public Nullable<int> ellipsoid_code { get; set; }
        public Nullable<int> prime_meridian_code { get; set; }
        public int area_of_use_code { get; set; }
        public string datum_scope { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
    
        public virtual epsg_area epsg_area { get; set; }
        public virtual ICollection<epsg_coordinatereferencesystem> epsg_coordinatereferencesystems { get; set; }
        public virtual epsg_ellipsoid epsg_ellipsoid { get; set; }
        public virtual epsg_primemeridian epsg_primemeridian { get; set; }

        /// <summary>
        /// Unlike the other kind properties in this model, this one also has a setter that writes
        /// the text back.
        /// </summary>
        public DatumType DatumType
        {
            get
            {
                // Matching is exact, so datum_type geodetic gives Geodetic, while a capitalised
                // Geodetic, null or any other text gives Unknown.
                switch (this.datum_type)
                {
                    case "geodetic":
                        return DatumType.Geodetic;
                    case "vertical":
                        return DatumType.Vertical;
                    case "engineering":
                        return DatumType.Engineering;
                    default:
                        return DatumType.Unknown;
                }
            }
            set
            {
                // Only the three known members write text, and assigning Unknown or any other
                // value leaves datum_type as it was. For example, if datum_type is vertical and
                // Geodetic is set, the getter then returns Geodetic.
                switch (value)
                {
                    case DatumType.Geodetic:
                        this.datum_type = "geodetic";
                        break;
                    case DatumType.Vertical:
                        this.datum_type = "vertical";
                        break;
                    case DatumType.Engineering:
                        this.datum_type = "engineering";
                        break;
                }
            }
        }
    }
}
