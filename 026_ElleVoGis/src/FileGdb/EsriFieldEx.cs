using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Esri.FileGDB;

namespace ElleVo.Gis.FileGdb;

/// <summary>
/// The spatial reference of a geometry field; WKID is 0 when the definition names none.
/// </summary>
internal class EsriSpatialReference
{
    public int WKID { get; set; }
}

/// <summary>
/// The geometry definition of a geometry field.
/// </summary>
internal class EsriGeometryDef
{
    public GeometryType GeometryType { get; set; }
    public EsriSpatialReference SpatialReference { get; set; }
}

/// <summary>
/// One field of a table definition; GeometryDef is set for the geometry field only.
/// </summary>
internal class EsriFieldEx
{
    public EsriGeometryDef GeometryDef { get; set; }
}

/// <summary>
/// Reads the fields from a table's XML definition (Fields/FieldArray/Field), matching elements by
/// local name so that the esri and xsi namespaces do not matter.
/// </summary>
internal static class EsriFieldFactory
{
    public static IList<EsriFieldEx> CreateFields(string definition)
    {
        XElement root = XElement.Parse(definition);
        XElement fields = Child(root, "Fields");
        XElement fieldArray = Child(fields, "FieldArray");
        if (fieldArray == null)
        {
            return new List<EsriFieldEx>();
        }

        return fieldArray.Elements().Where(i => i.Name.LocalName == "Field").Select(CreateField).ToList();
    }

    private static EsriFieldEx CreateField(XElement field)
    {
        XElement geometryDef = Child(field, "GeometryDef");
        return new EsriFieldEx
        {
            GeometryDef = geometryDef == null ? null : new EsriGeometryDef
            {
                GeometryType = ParseGeometryType((string)Child(geometryDef, "GeometryType")),
                SpatialReference = CreateSpatialReference(Child(geometryDef, "SpatialReference")),
            },
        };
    }

    private static EsriSpatialReference CreateSpatialReference(XElement element)
    {
        if (element == null)
        {
            return null;
        }

        // The latest WKID is preferred, as it is the code in use for the same system.
        string wkid = (string)Child(element, "LatestWKID") ?? (string)Child(element, "WKID");
        return new EsriSpatialReference
        {
            WKID = int.TryParse(wkid, NumberStyles.Integer, CultureInfo.InvariantCulture, out int code) ? code : 0,
        };
    }

    /// <summary>
    /// "esriGeometryPolyline" gives GeometryType.Polyline; types that it does not list are Null.
    /// </summary>
    private static GeometryType ParseGeometryType(string value)
    {
        const string prefix = "esriGeometry";
        string name = value != null && value.StartsWith(prefix, StringComparison.Ordinal) ? value.Substring(prefix.Length) : value;
        return Enum.TryParse(name, true, out GeometryType geometryType) ? geometryType : GeometryType.Null;
    }

    private static XElement Child(XElement element, string localName) =>
        element?.Elements().FirstOrDefault(i => i.Name.LocalName == localName);
}
