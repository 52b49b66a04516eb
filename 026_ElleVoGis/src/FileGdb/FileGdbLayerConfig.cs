/*
 * Configuration for a file geodatabase layer, adding the database path, the feature class name and
 * the Esri geometry type to the base vector config. The three values are written to XML as Path,
 * TableName and GeometryType elements beside the base content and are read back from them. The
 * copy constructor and Equals cover the same three fields plus the base state, which
 * FileGdbLayer.UpdateConfig relies on to skip unchanged configs.
 */
using System;
using System.Xml.Linq;
using Esri.FileGDB;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.FileGdb;

internal class FileGdbLayerConfig : VectorGisLayerConfig, IEquatable<FileGdbLayerConfig>
{
    public static FileGdbLayerConfig Create(XElement element)
    {
        FileGdbLayerConfig config = new();
        config.FromXElement(element);
        return config;
    }

    public string FeatureClass { get; set; } = string.Empty;

    public FileGdbLayerConfig()
    {
    }

    public FileGdbLayerConfig(FileGdbLayerConfig other)
        : base(other)
    {
        FileGdbPath = other.FileGdbPath;
        FeatureClass = other.FeatureClass;
        GeometryType = other.GeometryType;
    }

    public override XElement ToXElement(XName name)
    {
        XElement element = base.ToXElement(name);
        element.Add(new XElement("Path", FileGdbPath));
        element.Add(new XElement("TableName", FeatureClass));
        element.Add(new XElement("GeometryType", GeometryType));
        return element;
    }

    public override void FromXElement(XElement element)
    {
        base.FromXElement(element);
        FileGdbPath = (string)element.Element("Path");
        // A missing TableName keeps the current value, an empty string by default, while a missing
        // Path sets FileGdbPath to null.
        FeatureClass = (string)element.Element("TableName") ?? FeatureClass;
        GeometryType = element.GetElementValue<GeometryType>("GeometryType");
    }

    public string FileGdbPath { get; set; }
    public GeometryType GeometryType { get; set; }

    public bool Equals(FileGdbLayerConfig other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Path and feature class are compared with ordinal, case-sensitive string equality.
        return base.Equals(other) && FileGdbPath == other.FileGdbPath && FeatureClass == other.FeatureClass &&
               GeometryType == other.GeometryType;
    }
}
