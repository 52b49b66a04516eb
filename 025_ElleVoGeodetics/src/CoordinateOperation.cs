/*
 * Wraps an EPSG coordinate-operation record as a runnable operation. Create copies a database row,
 * resolves the source and target ellipsoids, and attaches either an implemented method or, for
 * concatenated operations, an ordered list of steps, each flagged forward or reverse. A step whose
 * CRS does not meet the running CRS exactly is bridged with generic conversions from CrsExtensions
 * when the two CRSs are related through a base geographic CRS. Forward and Reverse push a
 * Coordinate through the method, or through the steps in opposite orders, and stamp the result
 * with the target or source CRS code. The public constructors build user-defined operations from a
 * method object, and two methods copy the scalar columns back to an EPSG entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics
{
    /// <summary>
    /// One step of a concatenated operation. When IsForward is false, the step's operation runs
    /// with Reverse while the whole chain runs forward.
    /// </summary>
    public class ConcatenatedOperation
    {
        public CoordinateOperation CoordinateOperation { get; set; }
        public bool IsForward { get; set; }
    }

    public class CoordinateOperation : EPSGModel.epsg_coordoperation
    {
        /// <summary>
        /// Builds an operation from a database row and recurses for each step of a concatenated
        /// operation. Failures inside the type switch, including unknown types, are caught and
        /// leave Implemented false instead of propagating, so callers must check Implemented. The
        /// ellipsoid lookups before the try are not covered by that catch.
        /// </summary>
        public static CoordinateOperation Create(EPSGEntities db, epsg_coordoperation epsgCoordinateOperation)
        {
            var co = new CoordinateOperation(epsgCoordinateOperation);

            // An ellipsoid is resolved only when the CRS has a datum whose ellipsoid code is set;
            // otherwise SourceEllipsoid or TargetEllipsoid stays null.
            if (epsgCoordinateOperation.source_crs_code != null)
            {
                if (co.epsg_coordinatereferencesystem_source.datum_code != null)
                {
                    if (co.epsg_coordinatereferencesystem_source.epsg_datum.ellipsoid_code != null)
                    {
                        co.SourceEllipsoid = Ellipsoid.Create(co.epsg_coordinatereferencesystem_source.epsg_datum.ellipsoid_code.Value);
                    }
                }
            }

            if (epsgCoordinateOperation.target_crs_code != null)
            {
                if (co.epsg_coordinatereferencesystem_target.datum_code != null)
                {
                    if (co.epsg_coordinatereferencesystem_target.epsg_datum.ellipsoid_code != null)
                    {
                        co.TargetEllipsoid = Ellipsoid.Create(co.epsg_coordinatereferencesystem_target.epsg_datum.ellipsoid_code.Value);
                    }
                }
            }

            try
            {
                switch (epsgCoordinateOperation.CoordinateOperationType)
                {
                    case CoordinateOperationType.Transformation:
                        if (epsgCoordinateOperation.epsg_coordoperationmethod != null)
                        {
                            // A null result means the method code has no implementation here.
                            // Implemented then stays false, and MethodName records the method code
                            // with a marker.
                            var method = CoordinateOperationMethod.Create(epsgCoordinateOperation.epsg_coordoperationmethod, co);

                            if (method != null)
                            {
                                co.CoordOpMethod = method;
                                co.MethodName = method.coord_op_method_name;
                                co.Implemented = true;
                            }
                            else
                            {
                                co.MethodName = epsgCoordinateOperation.epsg_coordoperationmethod.coord_op_method_code + " (Not Implemented)";
                            }
                        }

                        break;

                    // Same handling as the transformation branch.
                    case CoordinateOperationType.Conversion:
                        if (epsgCoordinateOperation.epsg_coordoperationmethod != null)
                        {
                            var method = CoordinateOperationMethod.Create(epsgCoordinateOperation.epsg_coordoperationmethod, co);

                            if (method != null)
                            {
                                co.CoordOpMethod = method;
                                co.MethodName = method.coord_op_method_name;
                                co.Implemented = true;
                            }
                            else
                            {
                                co.MethodName = epsgCoordinateOperation.epsg_coordoperationmethod.coord_op_method_code + " (Not Implemented)";
                            }
                        }

                        break;

                    case CoordinateOperationType.ConcatenatedOperation:
                        // Steps are ordered by their path step number, and each one maps to a
                        // single operation row.
                        var crsOperations = epsgCoordinateOperation.epsg_coordoperationpaths_concat
                            .OrderBy(cop => cop.op_path_step)
                            .Select(cop => cop.epsg_coordoperation_single);

                        co.MethodName = "Concatenated:";
                        co.IsConcatenated = true;
                        co.ConcatenatedCoordOpList = new List<ConcatenatedOperation>();
                        // This is set before the loop, so an exception later in the try resets it
                        // to false in the catch.
                        co.Implemented = true;

                        // currentSrc tracks the CRS the chain has reached so far; each step is
                        // oriented so that it starts from this CRS.
                        var currentSrc = co.epsg_coordinatereferencesystem_source;

                        foreach (var concatenatedOp in crsOperations)
                        {
                            // Each step is built recursively from its own row, so a failure inside
                            // a step's type switch clears only that step's Implemented flag, not
                            // this one's.
                            var curCo = Create(db, concatenatedOp);

                            // Example: for a chain from A to C with steps A→B and C→B, the first
                            // step matches on its source and runs forward, moving currentSrc to B.
                            // The second matches B on its target, so it runs in reverse and
                            // currentSrc becomes C.
                            if (curCo.source_crs_code == currentSrc.coord_ref_sys_code)
                            {
                                co.ConcatenatedCoordOpList.Add(new ConcatenatedOperation
                                {
                                    CoordinateOperation = curCo, IsForward = true
                                });
                                currentSrc = curCo.epsg_coordinatereferencesystem_target;
                            }
                            else if (curCo.target_crs_code == currentSrc.coord_ref_sys_code)
                            {
                                co.ConcatenatedCoordOpList.Add(new ConcatenatedOperation
                                {
                                    CoordinateOperation = curCo, IsForward = false
                                });
                                currentSrc = curCo.epsg_coordinatereferencesystem_source;
                            }
                            else
                            {
                                // With no exact match, if the step's source CRS is related to
                                // currentSrc through a base geographic CRS, generic conversions
                                // from currentSrc to that source are inserted first, using the
                                // step's source ellipsoid, and the step then runs forward. If
                                // neither end is related, the step is not added and currentSrc
                                // stays the same.
                                if (curCo.epsg_coordinatereferencesystem_source.AreDerived(currentSrc))
                                {
                                    var conversionOperations = currentSrc.GenericConversionsTo(
                                        curCo.epsg_coordinatereferencesystem_source, curCo.SourceEllipsoid);
                                    foreach (var cGeneric in conversionOperations)
                                    {
                                        co.ConcatenatedCoordOpList.Add(cGeneric);
                                    }
                                
                                    co.ConcatenatedCoordOpList.Add(new ConcatenatedOperation()
                                    {
                                        CoordinateOperation = curCo,
                                        IsForward = true
                                    });

                                    currentSrc = curCo.epsg_coordinatereferencesystem_target;
                                }
                                else if (curCo.epsg_coordinatereferencesystem_target.AreDerived(currentSrc))
                                {
                                    // Mirror case: bridge to the step's target CRS using its
                                    // target ellipsoid, then run the step in reverse.
                                    var conversionOperations = currentSrc.GenericConversionsTo(
                                        curCo.epsg_coordinatereferencesystem_target, curCo.TargetEllipsoid);
                                    foreach (var cGeneric in conversionOperations)
                                    {
                                        co.ConcatenatedCoordOpList.Add(cGeneric);
                                    }

                                    co.ConcatenatedCoordOpList.Add(new ConcatenatedOperation
                                    {
                                        CoordinateOperation = curCo,
                                        IsForward = false
                                    });
                                    currentSrc = curCo.epsg_coordinatereferencesystem_source;
                                }

                            }

                        }

                        // After the last step, bridge from the CRS reached to this operation's own
                        // target CRS using the target ellipsoid; the sequence is empty when the
                        // kinds need no bridge.
                        foreach (var c in currentSrc.GenericConversionsTo(co.epsg_coordinatereferencesystem_target, co.TargetEllipsoid))
                        {
                            co.ConcatenatedCoordOpList.Add(c);
                        }

                        break;

                    default:
                        // Any other operation type lands in the catch below and yields an
                        // unimplemented operation.
                        throw new InvalidOperationException();
                }
            }
            catch (Exception)
            {
                co.Implemented = false;
                // EPSG db contains many methods that are not yet implemented
                // that will throw exception if implicit method code isn't directly
                // cast into the known enumeration
            }

            // The operation is returned even after a failure, with whatever MethodName and step
            // list were set before the exception.
            return co;
        }

        /// <summary>
        /// Looks up a row by operation code in a fresh context that is disposed after building.
        /// First throws InvalidOperationException when no row has the code. Create runs inside the
        /// using block, so the navigation properties it reads are reached before disposal.
        /// </summary>
        public static CoordinateOperation Create(int code)
        {
            using (var db = EPSGContextFactory.EpsgContext())
            {
                return Create(db, db.epsg_coordoperations.First(i => i.coord_op_code == code));
            }
        }

        /// <summary>
        /// Leaves every property at its default, so Implemented is false and CoordOpMethod is null.
        /// </summary>
        public CoordinateOperation()
        {
        }

        /// <summary>
        /// Builds a user-defined operation around an existing method, using the world area and user
        /// metadata. With type "conversion" (the default), both CRS codes stay null, so Forward
        /// stamps results with CRS code 0. Any other type string reads the codes from both CRS
        /// objects, which must then be non-null.
        /// </summary>
        public CoordinateOperation(int code, CoordinateOperationMethod coordOpMethod, CoordinateReferenceSystem sourceCrs,
            CoordinateReferenceSystem targetCrs, string type = "conversion")
        {
            coord_op_code = code;
            coord_op_name = "User";

            coord_op_type = type;
            if (type == "conversion")
            {
                source_crs_code = null;
                target_crs_code = null;
            }
            else
            {
                source_crs_code = sourceCrs.coord_ref_sys_code;
                target_crs_code = targetCrs.coord_ref_sys_code;
            }

            coord_tfm_version = string.Empty;

            coord_op_variant = null;

            area_of_use_code = Area.WorldCode;

            coord_op_scope = string.Empty;
            coord_op_accuracy = null;

            coord_op_method_code = coordOpMethod.coord_op_method_code;

            uom_code_source_coord_diff = null;
            uom_code_target_coord_diff = null;

            remarks = string.Empty;
            information_source = "User";
            data_source = "User";

            // Local date with the time part set to midnight.
            revision_date = DateTime.Now.Date;
            change_id = string.Empty;

            show_operation = true;
            deprecated = false;

            // This assigns the method's own list object rather than a copy, so edits made through
            // either are seen by both.
            ParameterList = coordOpMethod.ParameterList;
            CoordOpMethod = coordOpMethod;
            MethodName = coordOpMethod.coord_op_method_name;
            Implemented = true;
        }

        /// <summary>
        /// Same as the overload that takes CRS objects, but it defaults to "transformation", and a
        /// null CRS only skips assigning that code.
        /// </summary>
        public CoordinateOperation(int code, CoordinateOperationMethod coordOpMethod, IHorizontalCrs sourceCrs,
            IHorizontalCrs targetCrs, string type = "transformation")
        {
            coord_op_code = code;
            coord_op_name = "User";

            coord_op_type = type;
            if (type == "conversion")
            {
                source_crs_code = null;
                target_crs_code = null;
            }
            else
            {
                if (sourceCrs != null)
                {
                    source_crs_code = sourceCrs.CrsCode;
                }

                if (targetCrs != null)
                {
                    target_crs_code = targetCrs.CrsCode;
                }
            }

            coord_tfm_version = string.Empty;

            coord_op_variant = null;

            area_of_use_code = Area.WorldCode;

            coord_op_scope = string.Empty;
            coord_op_accuracy = null;

            coord_op_method_code = coordOpMethod.coord_op_method_code;

            uom_code_source_coord_diff = null;
            uom_code_target_coord_diff = null;

            remarks = string.Empty;
            information_source = "User";
            data_source = "User";

            revision_date = DateTime.Now.Date;
            change_id = string.Empty;

            show_operation = true;
            deprecated = false;

            ParameterList = coordOpMethod.ParameterList;
            CoordOpMethod = coordOpMethod;
            MethodName = coordOpMethod.coord_op_method_name;
            Implemented = true;
        }

        /// <summary>
        /// The vertical overload is always a transformation. Both CRS arguments are dereferenced,
        /// so neither may be null.
        /// </summary>
        public CoordinateOperation(int code, CoordinateOperationMethod coordOpMethod, IVerticalCrs sourceCrs, IVerticalCrs targetCrs)
        {
            const string type = "transformation";
            coord_op_code = code;
            coord_op_name = "User";

            coord_op_type = type;
            source_crs_code = sourceCrs.CrsCode;
            target_crs_code = targetCrs.CrsCode;

            coord_tfm_version = string.Empty;

            coord_op_variant = null;

            area_of_use_code = Area.WorldCode;

            coord_op_scope = string.Empty;
            coord_op_accuracy = null;

            coord_op_method_code = coordOpMethod.coord_op_method_code;

            uom_code_source_coord_diff = null;
            uom_code_target_coord_diff = null;

            remarks = string.Empty;
            information_source = "User";
            data_source = "User";

            revision_date = DateTime.Now.Date;
            change_id = string.Empty;

            show_operation = true;
            deprecated = false;

            ParameterList = coordOpMethod.ParameterList;
            CoordOpMethod = coordOpMethod;
            MethodName = coordOpMethod.coord_op_method_name;
            Implemented = true;
        }


        /// <summary>
        /// Copies every scalar column of a database row, plus its area. The CRS navigation objects
        /// are copied only for non-null CRS codes; Create later reads them for ellipsoids and
        /// chaining. Parameters are wrapped in the sort order of their usage.
        /// </summary>
        private CoordinateOperation(epsg_coordoperation other)
        {
            coord_op_code = other.coord_op_code;
            coord_op_name = other.coord_op_name;
            coord_op_type = other.coord_op_type;
            source_crs_code = other.source_crs_code;
            target_crs_code = other.target_crs_code;
            coord_tfm_version = other.coord_tfm_version;
            coord_op_variant = other.coord_op_variant;
            area_of_use_code = other.area_of_use_code;
            coord_op_scope = other.coord_op_scope;
            coord_op_accuracy = other.coord_op_accuracy;
            coord_op_method_code = other.coord_op_method_code;
            uom_code_source_coord_diff = other.uom_code_source_coord_diff;
            uom_code_target_coord_diff = other.uom_code_target_coord_diff;
            remarks = other.remarks;
            information_source = other.information_source;
            data_source = other.data_source;
            revision_date = other.revision_date;
            change_id = other.change_id;
            show_operation = other.show_operation;
            deprecated = other.deprecated;
            epsg_area = other.epsg_area;
            if (source_crs_code != null)
                epsg_coordinatereferencesystem_source = other.epsg_coordinatereferencesystem_source;
            if (target_crs_code != null)
                epsg_coordinatereferencesystem_target = other.epsg_coordinatereferencesystem_target;
            ParameterList = new List<Parameter>();
            foreach (var cop in other.epsg_coordoperationparamvalues.OrderBy(p => p.epsg_coordoperationparamusage.sort_order))
            {
                ParameterList.Add(new Parameter(cop));
            }
        }

        /// <summary>
        /// Set when a method object or step list was attached without an exception, and by the user
        /// constructors; Forward and Reverse do not check it.
        /// </summary>
        public bool Implemented { get; set; }

        public List<Parameter> ParameterList { get; set; }
        /// <summary>
        /// May be null when the CRS has no datum or ellipsoid code.
        /// </summary>
        public IEllipsoid SourceEllipsoid { get; set; }
        public IEllipsoid TargetEllipsoid { get; set; }
        public CoordinateOperationMethod CoordOpMethod { get; private set; }
        public string MethodName { get; set; }
        public bool IsConcatenated { get; set; }
        /// <summary>
        /// Set only for concatenated operations; null otherwise.
        /// </summary>
        public IList<ConcatenatedOperation> ConcatenatedCoordOpList { get; private set; }

        public int CoordOpCode => coord_op_code;
        public string CoordOpName => coord_op_name;
        public string CoordOpType => coord_op_type;
        public string CoordTfmVersion => coord_tfm_version;
        public DateTime RevisionDate => revision_date;
        public string DataSource => data_source;
        public double? CoordOpAccuracy => coord_op_accuracy;
        public int? SourceCrsCode => source_crs_code;
        public int? TargetCrsCode => target_crs_code;

        /// <summary>
        /// Runs the method's forward map, or each step in list order, calling Reverse on steps
        /// whose IsForward is false. For example, steps [P forward, Q reverse] give
        /// Q.Reverse(P.Forward(x)). The result's CrsCode becomes the target CRS code, or 0 when
        /// that code is null.
        /// </summary>
        public Coordinate Forward(Coordinate value)
        {
            if(!IsConcatenated)
                value = CoordOpMethod.Forward(value);
            else
            {
                for (var i = 0; i < ConcatenatedCoordOpList.Count; i++)
                {
                    value = ConcatenatedCoordOpList[i].IsForward
                        ? ConcatenatedCoordOpList[i].CoordinateOperation.Forward(value)
                        : ConcatenatedCoordOpList[i].CoordinateOperation.Reverse(value);
                }
            }
            value.CrsCode = target_crs_code.GetValueOrDefault();
            return value;
        }

        /// <summary>
        /// Inverse of Forward: it walks the steps from last to first and swaps each step's
        /// direction, so [P forward, Q reverse] gives P.Reverse(Q.Forward(x)). The result is
        /// stamped with the source CRS code, or 0.
        /// </summary>
        public Coordinate Reverse(Coordinate value)
        {
            if(!IsConcatenated)
                value = CoordOpMethod.Reverse(value);
            else
            {
                for (var i = ConcatenatedCoordOpList.Count - 1; i >= 0; i--)
                {
                    value = ConcatenatedCoordOpList[i].IsForward
                        ? ConcatenatedCoordOpList[i].CoordinateOperation.Reverse(value)
                        : ConcatenatedCoordOpList[i].CoordinateOperation.Forward(value);
                }
            }

            value.CrsCode = source_crs_code.GetValueOrDefault();
            return value;
        }

        /// <summary>
        /// Returns a new detached entity holding only the scalar columns; navigation objects,
        /// parameters and the method are not carried over.
        /// </summary>
        public epsg_coordoperation GetEpsgCoordOperation()
        {
            return new epsg_coordoperation()
            {
                coord_op_code = coord_op_code,
                coord_op_name = coord_op_name,
                coord_op_type = coord_op_type,
                source_crs_code = source_crs_code,
                target_crs_code = target_crs_code,
                coord_tfm_version = coord_tfm_version,
                coord_op_variant = coord_op_variant,
                area_of_use_code = area_of_use_code,
                coord_op_scope = coord_op_scope,
                coord_op_accuracy = coord_op_accuracy,
                coord_op_method_code = coord_op_method_code,
                uom_code_source_coord_diff = uom_code_source_coord_diff,
                uom_code_target_coord_diff = uom_code_target_coord_diff,
                remarks = remarks,
                information_source = information_source,
                data_source = data_source,
                revision_date = revision_date,
                change_id = change_id,
                show_operation = show_operation,
                deprecated = deprecated
            };
        }

        /// <summary>
        /// Overwrites the scalar columns of an existing entity with this operation's values,
        /// including its code; related rows are left untouched.
        /// </summary>
        public void UpdateEpsgCoordOperation(epsg_coordoperation epsgCoordOperation)
        {
            epsgCoordOperation.coord_op_code = coord_op_code;
            epsgCoordOperation.coord_op_name = coord_op_name;
            epsgCoordOperation.coord_op_type = coord_op_type;
            epsgCoordOperation.source_crs_code = source_crs_code;
            epsgCoordOperation.target_crs_code = target_crs_code;
            epsgCoordOperation.coord_tfm_version = coord_tfm_version;
            epsgCoordOperation.coord_op_variant = coord_op_variant;
            epsgCoordOperation.area_of_use_code = area_of_use_code;
            epsgCoordOperation.coord_op_scope = coord_op_scope;
            epsgCoordOperation.coord_op_accuracy = coord_op_accuracy;
            epsgCoordOperation.coord_op_method_code = coord_op_method_code;
            epsgCoordOperation.uom_code_source_coord_diff = uom_code_source_coord_diff;
            epsgCoordOperation.uom_code_target_coord_diff = uom_code_target_coord_diff;
            epsgCoordOperation.remarks = remarks;
            epsgCoordOperation.information_source = information_source;
            epsgCoordOperation.data_source = data_source;
            epsgCoordOperation.revision_date = revision_date;
            epsgCoordOperation.change_id = change_id;
            epsgCoordOperation.show_operation = show_operation;
            epsgCoordOperation.deprecated = deprecated;
        }
    }
}
