/*
 * Wraps a BaseConfig with an enabled flag and a minimum sample interval for a local distributor,
 * nesting the base settings under a BaseConfig child element when saving and reading them back
 * from the same place.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.ObservationDistributor.Models;

internal class LocalConfig : IEquatable<LocalConfig>
{
    public BaseConfig BaseConfig { get; set; }
    public bool IsEnabled { get; set; }
    public TimeSpan MinSampleInterval { get; set; }

    public bool IsUpdated
    {
        // Delegates to the wrapped BaseConfig's RowVersion, so both objects always report the same
        // flag.
        get => string.IsNullOrEmpty(BaseConfig.RowVersion);
        set
        {
            if (value) BaseConfig.RowVersion = string.Empty;
        }
    }

    public static LocalConfig Create(XElement element)
    {
        if (element is null)
            return null;

        // The fresh Guid from the parameterless constructor survives only when the XML has no
        // BaseConfig/Id element.
        var localConfig = new LocalConfig();
        localConfig.FromXElement(element);
        return localConfig;
    }

    public LocalConfig() : this(Guid.NewGuid())
    {
    }

    public LocalConfig(Guid id)
    {
        BaseConfig = new BaseConfig(id);
        IsEnabled = true;
        MinSampleInterval = TimeSpan.Zero;
    }

    public LocalConfig(LocalConfig other)
    {
        BaseConfig = new BaseConfig(other.BaseConfig);
        IsEnabled = other.IsEnabled;
        MinSampleInterval = other.MinSampleInterval;
    }

    public XElement ToXElement(XName name)
    {
        return new XElement(name,
            BaseConfig.ToXElement("BaseConfig"),
            new XElement("IsEnabled", IsEnabled),
            new XElement("MinSampleInterval", MinSampleInterval));
    }

    public void FromXElement(XElement element)
    {
        if (element is null)
            return;

        BaseConfig.FromXElement(element.Element("BaseConfig"));
        IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
        // Absent elements keep the current values, so a config read from sparse XML stays enabled
        // with a zero interval.
        MinSampleInterval = (TimeSpan?)element.Element("MinSampleInterval") ?? MinSampleInterval;
    }

    public bool Equals(LocalConfig other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        if (BaseConfig.Equals(other.BaseConfig) && IsEnabled == other.IsEnabled)
            return MinSampleInterval.Equals(other.MinSampleInterval);
        return false;
    }
}
