/*
 * Settings for the AIS data service: whether to publish or subscribe, which sources to use and how
 * targets are limited by count and range. It round-trips through XML, can be copied, and compares
 * by value, which UpdateConfig uses to skip unchanged settings.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.Ais.Models;

internal class AisDataServiceConfig : IEquatable<AisDataServiceConfig>
{
    public AisDataServiceConfig()
    {
        IsPublisher = false;
        DataSourceId = Guid.Empty;
        // By default up to 100 targets, with range restriction off and a 5000 metre range.
        MaxTargets = 100;
        RestrictRange = false;
        PositionId = Guid.Empty;
        MaxRange = Length.FromMetres(5000);
    }

    public AisDataServiceConfig(AisDataServiceConfig other)
    {
        IsPublisher = other.IsPublisher;
        DataSourceId = other.DataSourceId;
        MaxTargets = other.MaxTargets;
        PositionId = other.PositionId;
        RestrictRange = other.RestrictRange;
        MaxRange = other.MaxRange;
    }

    public XElement ToXElement(XName name)
    {
        return new XElement(name,
            new XElement("IsPublisher", IsPublisher),
            new XElement("DataSourceId", DataSourceId),
            new XElement("RestrictRange", RestrictRange),
            new XElement("PositionId", PositionId),
            new XElement("MaxTargets", MaxTargets),
            MaxRange.ToXElement("MaxRange"));
    }

    public void FromXElement(XElement? element)
    {
        if (element == null)
        {
            return;
        }

        // Each setting missing from the XML keeps its current value, so a partial element only
        // changes what it contains.
        IsPublisher = (bool?)element.Element("IsPublisher") ?? IsPublisher;
        DataSourceId = (Guid?)element.Element("DataSourceId") ?? DataSourceId;
        RestrictRange = (bool?)element.Element("RestrictRange") ?? RestrictRange;
        PositionId = (Guid?)element.Element("PositionId") ?? PositionId;
        MaxTargets = (uint?)element.Element("MaxTargets") ?? MaxTargets;
        MaxRange = new Length(element.Element("MaxRange"), MaxRange);
    }

    public bool IsPublisher { get; set; }

    public Guid DataSourceId { get; set; }

    public bool RestrictRange { get; set; }

    public Guid PositionId { get; set; }

    public uint MaxTargets { get; set; }

    public Length MaxRange { get; set; }

    public bool Equals(AisDataServiceConfig? other)
    {
        if (other == null)
        { return false; }

        if (this == other)
        { return true; }

        // All six settings take part in equality, so changing any of them makes UpdateConfig
        // rebuild the worker.
        return IsPublisher == other.IsPublisher && DataSourceId.Equals(other.DataSourceId) && PositionId.Equals(other.PositionId) && RestrictRange == other.RestrictRange && MaxTargets == other.MaxTargets && MaxRange == other.MaxRange;
    }
}
