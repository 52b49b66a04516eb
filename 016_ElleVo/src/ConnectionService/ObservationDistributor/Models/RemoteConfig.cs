/*
 * Holds the base settings plus an enabled flag for a remote distributor, using the same nested
 * BaseConfig XML layout as the local config but with no sample interval; a new remote config
 * starts disabled.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.ObservationDistributor.Models;

internal class RemoteConfig : IEquatable<RemoteConfig>
{
    public BaseConfig BaseConfig { get; set; }
    public bool IsEnabled { get; set; }

    public static RemoteConfig Create(XElement element)
    {
        if (element is null)
            return null;

        var remoteConfig = new RemoteConfig();
        remoteConfig.FromXElement(element);
        return remoteConfig;
    }

    /// <summary>
    /// Keeps the passed BaseConfig instance itself rather than copying it, so edits made through
    /// either reference are shared.
    /// </summary>
    public static RemoteConfig Create(BaseConfig baseConfig)
    {
        if (baseConfig is null)
            return null;

        return new RemoteConfig
        {
            BaseConfig = baseConfig
        };
    }

    /// <summary>
    /// Private, so outside code creates instances only through the Create methods or the copy
    /// constructor.
    /// </summary>
    private RemoteConfig()
    {
        BaseConfig = new BaseConfig(Guid.NewGuid());
    }

    public RemoteConfig(RemoteConfig other)
    {
        BaseConfig = new BaseConfig(other.BaseConfig);
        IsEnabled = other.IsEnabled;
    }

    public XElement ToXElement(XName name)
    {
        return new XElement(name,
            BaseConfig.ToXElement("BaseConfig"),
            new XElement("IsEnabled", IsEnabled));
    }

    public void FromXElement(XElement element)
    {
        if (element is null)
            return;

        BaseConfig.FromXElement(element.Element("BaseConfig"));
        // A missing IsEnabled element keeps the current value.
        IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
    }

    public bool Equals(RemoteConfig other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        return BaseConfig.Equals(other.BaseConfig) && IsEnabled == other.IsEnabled;
    }
}
