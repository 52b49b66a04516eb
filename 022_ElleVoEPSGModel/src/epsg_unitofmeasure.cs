/*
 * Entity for one unit of measure. It holds a code, a name, type text, a target unit code with two
 * optional factors, and collections of every record kind that refers to the unit. The constructor
 * fills all seven collections with empty sets, so a new instance can take items straight away.
 * UomType turns the type text into a UomTypes value for callers that branch on the kind of unit.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.EPSGModel
{
    /// <summary>
    /// Refs: units of measure; unit of measure;
    /// </summary>
    public class epsg_unitofmeasure
    {
        public epsg_unitofmeasure()
        {
            this.epsg_coordinateaxes = new HashSet<epsg_coordinateaxis>();
            this.epsg_coordoperation_source_coord_diffs = new HashSet<epsg_coordoperation>();
            this.epsg_coordoperation_target_coord_diffs = new HashSet<epsg_coordoperation>();
            this.epsg_coordoperationparamvalues = new HashSet<epsg_coordoperationparamvalue>();
            this.epsg_ellipsoids = new HashSet<epsg_ellipsoid>();
            this.epsg_primemeridians = new HashSet<epsg_primemeridian>();
            // This set holds other units of the same class, which links units to each other
            // alongside the single epsg_unitofmeasure_target reference.
            this.epsg_unitofmeasure_targets = new HashSet<epsg_unitofmeasure>();
        }

        #region EF Fields
        public int uom_code { get; set; }
        public string unit_of_meas_name { get; set; }
        public string unit_of_meas_type { get; set; }
        public int target_uom_code { get; set; }
        /// <summary>
        /// Both factors can be null, so any code that uses them must handle a unit that has no
        /// factors.
        /// </summary>
        public Nullable<double> factor_b { get; set; }
        public Nullable<double> factor_c { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }

        public virtual ICollection<epsg_coordinateaxis> epsg_coordinateaxes { get; set; }
        public virtual ICollection<epsg_coordoperation> epsg_coordoperation_source_coord_diffs { get; set; }
        public virtual ICollection<epsg_coordoperation> epsg_coordoperation_target_coord_diffs { get; set; }
        public virtual ICollection<epsg_coordoperationparamvalue> epsg_coordoperationparamvalues { get; set; }
        public virtual ICollection<epsg_ellipsoid> epsg_ellipsoids { get; set; }
        public virtual ICollection<epsg_primemeridian> epsg_primemeridians { get; set; }
        public virtual ICollection<epsg_unitofmeasure> epsg_unitofmeasure_targets { get; set; }
        public virtual epsg_unitofmeasure epsg_unitofmeasure_target { get; set; }

        #endregion

        #region EF Helpers
        public UomTypes UomType
        {
            get
            {
                // The match is exact and case-sensitive, so "Length", a null type or any other
                // text falls to Unknown. A C# switch on a null string is allowed and goes to the
                // default case.
                switch (unit_of_meas_type)
                {
                    case "length":
                        return UomTypes.Length;
                    case "angle":
                        return UomTypes.Angle;
                    case "scale":
                        return UomTypes.Scale;
                    case "time":
                        return UomTypes.Time;                       
                    default:
                        return UomTypes.Unknown;
                }
            }
        }
        #endregion 
    }
}
