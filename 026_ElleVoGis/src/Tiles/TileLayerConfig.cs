/*
 * Holds the settings of a tile map layer on top of the shared layer settings, and converts them to
 * and from XML. Create makes an instance with a fresh random Id and then reads an element into it,
 * so any value missing from the XML keeps its default. The copy constructor, the XML methods,
 * Equals and GetHashCode all cover the same five tile fields, so a new field must be added to each
 * of them.
 */
using System;
using System.Xml.Linq;
using BruTile.Predefined;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.Tiles;

internal class TileLayerConfig : GisLayerConfig, IEquatable<TileLayerConfig>
{
    public static TileLayerConfig Create(XElement element)
    {
        var config = new TileLayerConfig();
        config.FromXElement(element);

        return config;
    }

    public TileLayerConfig()
    {
        Id = Guid.NewGuid();
    }

    public TileLayerConfig(TileLayerConfig other) 
        : base(other)
    {
        TileSource = other.TileSource;
        KnownTileSource = other.KnownTileSource;
        WmtsUrl = other.WmtsUrl;
        WmtsLayerIdentifier = other.WmtsLayerIdentifier;
        MbtilesDatabasePath = other.MbtilesDatabasePath;
    }

    public override void FromXElement(XElement element)
    {
        base.FromXElement(element);

        TileSource = element.GetElementValue(XName.Get("TileSource"), TileSource);
        KnownTileSource = element.GetElementValue(XName.Get("KnownTileSource"), KnownTileSource);
        // The explicit string cast returns null when the element is absent, so ?? keeps the
        // current value; an element that is present but empty yields "" and overwrites it.
        WmtsUrl = (string) element.Element(XName.Get("WmtsUrl")) ?? WmtsUrl;
        WmtsLayerIdentifier = (string)element.Element(XName.Get("WmtsLayerIdentifier")) ?? WmtsLayerIdentifier;
        MbtilesDatabasePath = (string)element.Element(XName.Get("MbtilesDatabasePath")) ?? MbtilesDatabasePath;
    }

    public override XElement ToXElement(XName name)
    {
        var element = base.ToXElement(name);
        element.Add(new XElement(XName.Get("TileSource"), TileSource));
        element.Add(new XElement(XName.Get("KnownTileSource"), KnownTileSource));
        // A null string is written as an empty element, which FromXElement then reads back as ""
        // rather than null.
        element.Add(new XElement(XName.Get("WmtsUrl"), WmtsUrl));
        element.Add(new XElement(XName.Get("WmtsLayerIdentifier"), WmtsLayerIdentifier));
        element.Add(new XElement(XName.Get("MbtilesDatabasePath"), MbtilesDatabasePath));

        return element;
    }

    public TileSource TileSource { get; set; }

    public KnownTileSource KnownTileSource { get; set; }

    public string WmtsUrl { get; set; }

    public string WmtsLayerIdentifier { get; set; }

    public string MbtilesDatabasePath { get; set; }

    public bool Equals(TileLayerConfig other)
    {
        if (other == null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Base settings are checked first, then each tile field; the string fields compare by
        // value.
        return base.Equals(other) &&
               TileSource == other.TileSource &&
               KnownTileSource == other.KnownTileSource &&
               WmtsUrl == other.WmtsUrl &&
               WmtsLayerIdentifier == other.WmtsLayerIdentifier &&
               MbtilesDatabasePath == other.MbtilesDatabasePath;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // The exact runtime type must match, so a subclass instance never equals a plain
        // TileLayerConfig.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((TileLayerConfig) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Only the tile fields feed the hash, which still keeps hashes equal for equal
            // objects. unchecked lets the multiply wrap. For example, enum values 2 and 3 give
            // (2*397)^3 = 794^3 = 793 before the strings are mixed in.
            var hashCode = (int)TileSource;
            hashCode = (hashCode * 397) ^ (int)KnownTileSource;
            hashCode = (hashCode * 397) ^ (WmtsUrl != null ? WmtsUrl.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (WmtsLayerIdentifier != null ? WmtsLayerIdentifier.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (MbtilesDatabasePath != null ? MbtilesDatabasePath.GetHashCode() : 0);
            return hashCode;
        }
    }
}
