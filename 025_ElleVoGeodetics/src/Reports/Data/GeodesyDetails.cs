/*
 * Copies geodetic model objects into report records that hold text and lists of records.
 * ProjectGeodeticParameters.Create is the entry point: it takes the WGS84 and working CRSs from an
 * IGeodesy, along with the WGS84 CRS's working transformation. Transformation.Create builds one
 * CoordinateOperation per step, and each of those builds one GeodeticParameter per EPSG parameter.
 * Codes and numbers are turned into strings as they are copied.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Models;

#nullable enable

namespace ElleVo.Geodetics.Reports.Data;

[DebuggerDisplay("{Name},{Value},{UnitCode}")]
public class GeodeticParameter
{
    public static GeodeticParameter Create(Parameter parameter)
    {
        // Value uses the numeric value formatted with its unit code. When there is no numeric
        // value, it falls back to the parameter's file reference.
        return new GeodeticParameter
        {
            Name = parameter.parameter_name,
            Value = parameter.parameter_value?.FormatUoMValue(parameter.uom_code)
                    ?? parameter.param_value_file_ref,
            UnitCode = parameter.UomType.ToString()
        };
    }

    public string? Name { get; set; }
    public string? Value { get; set; }
    public string? UnitCode { get; set; }
}

[DebuggerDisplay("{Name},{Code},{Source},{Target}")]
public class CoordinateOperation
{
    public static CoordinateOperation Create(Geodetics.CoordinateOperation coordinateOperation)
    {
        // Source and Target stay null when the operation has no CRS code. Parameters holds one
        // entry per item of ParameterList, in the same order.
        return new CoordinateOperation
        {
            Name = coordinateOperation.coord_op_name,
            Code = coordinateOperation.coord_op_code.ToString(),
            Source = coordinateOperation.source_crs_code?.ToString(),
            Target = coordinateOperation.target_crs_code?.ToString(),
            Remarks = coordinateOperation.remarks,
            Method = coordinateOperation.MethodName,
            Parameters = coordinateOperation.ParameterList.Select(GeodeticParameter.Create).ToList()
        };
    }

    public IReadOnlyList<GeodeticParameter>? Parameters { get; set; }
    /// <summary>
    /// These empty-string defaults apply only to objects built without Create. Create assigns every
    /// property, so Source and Target can still be null.
    /// </summary>
    public string? Name { get; set; } = string.Empty;
    public string? Code { get; set; } = string.Empty;
    public string? Source { get; set; } = string.Empty;
    public string? Target { get; set; } = string.Empty;
    public string? Remarks { get; set; } = string.Empty;
    public string? Method { get; set; } = string.Empty;
}

[DebuggerDisplay("{Name},{Code},{Source},{Target}")]
public class Transformation
{
    public static Transformation Create(Geodetics.Models.Transformation transformation)
    {
        // The case is chosen by the runtime type of the model transformation. Any type other than
        // EpsgTransformation or NopTransformation gets the "Not defined" placeholder.
        switch (transformation)
        {
            case EpsgTransformation epsgTransformation:
                // Concatenation is tested before Implemented, so a concatenated operation is
                // always listed with its steps, whatever its Implemented flag. There is one
                // CoordinateOperation per entry of ConcatenatedCoordOpList, in list order.
                if (epsgTransformation.ForwardOperation.IsConcatenated)
                {
                    var concatenated = epsgTransformation.ForwardOperation;
                    var operations = concatenated.ConcatenatedCoordOpList.Select(i =>
                            CoordinateOperation.Create(i.CoordinateOperation))
                        .ToList();
                    return new Transformation
                    {
                        Name = concatenated.coord_op_name,
                        Code = concatenated.coord_op_code.ToString(),
                        Source = concatenated.source_crs_code?.ToString(),
                        Target = concatenated.target_crs_code?.ToString(),
                        Remarks = concatenated.remarks,
                        Operations = operations
                    };
                }

                // A single operation is reported with its own details only when it is implemented.
                // Otherwise the record keeps only the CRS codes from the transformation's ends and
                // no operations.
                if (epsgTransformation.ForwardOperation.Implemented)
                {
                    var operation = epsgTransformation.ForwardOperation;
                    return new Transformation
                    {
                        Name = operation.coord_op_name,
                        Code = operation.coord_op_code.ToString(),
                        Source = operation.source_crs_code?.ToString(),
                        Target = operation.target_crs_code?.ToString(),
                        Remarks = operation.remarks,
                        Operations = new[] { CoordinateOperation.Create(operation) }
                    };
                }

                return new Transformation
                {
                    Name = "N/A",
                    Code = "N/A",
                    Source = transformation.Source.CrsCode.ToString(),
                    Target = transformation.Target.CrsCode.ToString(),
                    Remarks = "Not implemented"
                };
            case NopTransformation:
                return new Transformation
                {
                    Name = "N/A",
                    Code = "N/A",
                    Source = transformation.Source.CrsCode.ToString(),
                    Target = transformation.Target.CrsCode.ToString(),
                    Remarks = "Not required"
                };
            default:
                return new Transformation
                {
                    Name = "N/A",
                    Code = "N/A",
                    Source = transformation.Source.CrsCode.ToString(),
                    Target = transformation.Target.CrsCode.ToString(),
                    Remarks = "Not defined"
                };
        }
    }

    public string? Name { get; set; }
    public string? Code { get; set; }
    public string? Source { get; set; }
    public string? Target { get; set; }
    public string? Remarks { get; set; }
    /// <summary>
    /// Starts as an empty list, so placeholder records built without Operations never expose null.
    /// </summary>
    public IReadOnlyList<CoordinateOperation> Operations { get; set; } = new List<CoordinateOperation>();
}

public class ProjectGeodeticParameters
{
    public static ProjectGeodeticParameters Create(IGeodesy geodesy)
    {
        return new ProjectGeodeticParameters
        {
            GnssGeographic2DCrs = Geographic2DCrs.Create(geodesy.WGS84 as Models.Geographic2DCrs),
            WorkingProjected2DCrs = Projected2DCrs.Create(geodesy.Working as ProjectedCrs),
            GnssToWorkingTransformation = Transformation.Create(geodesy.WGS84.WorkingTransformation)
        };
    }

    public Geographic2DCrs? GnssGeographic2DCrs { get; set; }
    public Projected2DCrs? WorkingProjected2DCrs { get; set; }
    public Transformation? GnssToWorkingTransformation { get; set; }
}

#nullable restore

public class GeodesyDetails
{
}
