/*
 * Represents a conversion, transformation or concatenated operation between a source CRS and a
 * target CRS, with its method, parameter values and area. Concatenated operations reach their
 * steps through path rows. The coord_op_type text is translated to CoordinateOperationType by an
 * exact switch over the constants at the end of the class.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_coordoperation
    {
        /// <summary>
        /// The path and parameter-value collections start empty and non-null, so they can be filled
        /// before saving.
        /// </summary>
        public epsg_coordoperation()
        {
            this.epsg_coordoperationpaths_concat = new HashSet<epsg_coordoperationpath>();
            this.epsg_coordoperationparamvalues = new HashSet<epsg_coordoperationparamvalue>();
            this.epsg_coordoperationpaths_single = new HashSet<epsg_coordoperationpath>();
        }
    
        public int coord_op_code { get; set; }
        public string coord_op_name { get; set; }
        public string coord_op_type { get; set; }
        /// <summary>
        /// The source and target CRS codes are nullable, so epsg_coordinatereferencesystem_source
        /// and epsg_coordinatereferencesystem_target can be null and need a check.
        /// </summary>
        public Nullable<int> source_crs_code { get; set; }
        public Nullable<int> target_crs_code { get; set; }
        public string coord_tfm_version { get; set; }
        public Nullable<short> coord_op_variant { get; set; }
        public int area_of_use_code { get; set; }
        public string coord_op_scope { get; set; }
        public Nullable<double> coord_op_accuracy { get; set; }
        /// <summary>
        /// The method code is also nullable, so epsg_coordoperationmethod may be null.
        /// </summary>
        public Nullable<int> coord_op_method_code { get; set; }
        public Nullable<int> uom_code_source_coord_diff { get; set; }
        public Nullable<int> uom_code_target_coord_diff { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool show_operation { get; set; }
        public bool deprecated { get; set; }
    
        public virtual epsg_area epsg_area { get; set; }
        public virtual epsg_coordinatereferencesystem epsg_coordinatereferencesystem_source { get; set; }
        public virtual epsg_coordinatereferencesystem epsg_coordinatereferencesystem_target { get; set; }
        /// <summary>
        /// Both path collections hold epsg_coordoperationpath rows, and the role this operation
        /// plays in each comes from the model mapping.
        /// </summary>
        public virtual ICollection<epsg_coordoperationpath> epsg_coordoperationpaths_concat { get; set; }
        public virtual ICollection<epsg_coordoperationparamvalue> epsg_coordoperationparamvalues { get; set; }
        public virtual epsg_coordoperationmethod epsg_coordoperationmethod { get; set; }
        public virtual ICollection<epsg_coordoperationpath> epsg_coordoperationpaths_single { get; set; }
        public virtual epsg_unitofmeasure epsg_unitofmeasure_source_coord_diff { get; set; }
        public virtual epsg_unitofmeasure epsg_unitofmeasure_target_coord_diff { get; set; }

        /// <summary>
        /// The value is read on each access. Null, or any text other than the three constants such
        /// as a capitalised Conversion, gives Unknown.
        /// </summary>
        public CoordinateOperationType CoordinateOperationType
        {
            get
            {
                switch (this.coord_op_type)
                {
                    case Conversion:
                        return CoordinateOperationType.Conversion;
                    case Transformation:
                        return CoordinateOperationType.Transformation;
                    case ConcatenatedOperation:
                        return CoordinateOperationType.ConcatenatedOperation;
                    default:
                        return CoordinateOperationType.Unknown;
                }
            }
        }

        /// <summary>
        /// These constants serve as the case labels above and are public for comparing
        /// coord_op_type elsewhere. The concatenated label includes a space.
        /// </summary>
        public const string Conversion = "conversion";
        public const string Transformation = "transformation";
        public const string ConcatenatedOperation = "concatenated operation";
    }
}
