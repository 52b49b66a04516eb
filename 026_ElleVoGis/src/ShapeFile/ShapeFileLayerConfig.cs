/*
 * Holds the settings of a shapefile layer: the base vector layer settings plus the file path and a
 * flag for loading DBF attributes. It supports an XML round trip and value equality. Create reads
 * the element itself. If a nested "Config" child exists, it then reads that child on top, keeping
 * the outer FileName when the nested one has none.
 */
using System;
using System.Xml.Linq;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.ShapeFile;

internal class ShapeFileLayerConfig : VectorGisLayerConfig, IEquatable<ShapeFileLayerConfig>
{
    public static ShapeFileLayerConfig Create(XElement element)
    {
        var config = new ShapeFileLayerConfig();
        config.FromXElement(element);
        var oldConfig = element.Element("Config");
        if (oldConfig != null)
        {
            var fileName = config.FileName;
            config.FromXElement(oldConfig);
            // FromXElement sets FileName to null when the child element is missing, so this
            // restores the value read from the outer element.
            config.FileName ??= fileName;
        }

        return config;
    }
    
    public ShapeFileLayerConfig()
    {
        LoadDbf = false;
    }

    public ShapeFileLayerConfig(ShapeFileLayerConfig other) : base(other)
    {
        FileName = other.FileName;
        LoadDbf = other.LoadDbf;
    }

    
    public override XElement ToXElement(XName name)
    {
        var xElement = base.ToXElement(name);
        xElement.Add(
            new XElement(
                "FileName",
                FileName),
            new XElement(
                "LoadDbf",
            LoadDbf)

            );
        return xElement;
    }

    public override void FromXElement(XElement element)
    {
        if (element == null)
        {
            return;
        }
        base.FromXElement(element);
        // A missing FileName element casts to null.
        FileName = (string)element.Element("FileName");
        // A missing LoadDbf element keeps the current value, which is false for a new instance.
        LoadDbf = (bool?)element.Element("LoadDbf") ?? LoadDbf;
    }


    
    public string FileName { get; set; }

    public bool LoadDbf { get; set; }
    
    #region Equality members

    public bool Equals(ShapeFileLayerConfig other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Combines the base class comparison with the two fields added here.
        return base.Equals(other) 
               && FileName == other.FileName
               && LoadDbf == other.LoadDbf;
    }
    #endregion
}
