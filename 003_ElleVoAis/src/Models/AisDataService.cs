/*
 * Holds the AIS configuration and runs either a publisher or a subscriber built from it. The
 * configuration and the AIS service's own settings are saved and loaded as XML. UpdateConfig
 * replaces the configuration only when it differs, tears down the current worker, builds the new
 * one and raises ConfigChanged. Load builds from the current configuration, and Unload and Dispose
 * release the worker; changes raised by the AIS service are forwarded as this service's
 * ConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.Models;

namespace ElleVo.Ais.Models;

internal class AisDataService : IDisposable, IXSerializable, IConfigChanged
{
    private readonly IAisService aisService;
    private readonly IRepositoryCache? repositoryCache;

    public static IEnumerable<DataSource> AisDataSentenceSources
    {
        get
        {
            // Candidate sources are those producing AIS data sentences plus string observation
            // sources whose root is named "Devices".
            return RealTimeObservationService.Instance.Where(d => d.DataSentenceType == typeof (ElleVo.NavViewCore.Observations.DataSentences.AisDataSentence) || d is DataSource<StringObservation> && d.Root.Name == "Devices");
        }
    }

    public static IEnumerable<Geographic2DDataSource> Geographic2DSources => RealTimeObservationService.Instance.AllDataSources.OfType<Geographic2DDataSource>();

    public AisDataService(IAisService aisService, IRepositoryCache repositoryCache)
    {
        this.aisService = aisService;
        this.repositoryCache = repositoryCache;

        Config = new AisDataServiceConfig();

        aisService.ConfigChanged += OnAisServiceChanged;
    }

    public XElement ToXElement(XName name)
    {
        var element = new XElement(name);
        element.Add(Config.ToXElement("Config"));
        element.Add(aisService.ToXElement("ServiceConfig"));
        return element;
    }

    public void FromXElement(XElement? element)
    {
        if (element == null)
        { return; }

        // If the publisher settings sit directly under the element, the element itself is read as
        // the configuration and the service settings are not read; otherwise the nested "Config"
        // and "ServiceConfig" children are used.
        if (element.Element("IsPublisher") != null && element.Element("DataSourceId") != null)
        {
            Config.FromXElement(element);
            return;
        }

        var configElement = element.Element("Config");
        Config.FromXElement(configElement);
        aisService.FromXElement(element.Element("ServiceConfig"));
    }

    public AisDataServiceConfig Config { get; private set; }

    public AisDataSubscriber? AisDataSubscriberService { get; private set; }

    public AisDataPublisher? AisDataPublisherService { get; private set; }

    public event EventHandler<EventArgs>? ConfigChanged;

    public void NotifyConfigChanged()
    {
        ConfigChanged?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateConfig(AisDataServiceConfig? config)
    {
        // A null or equal configuration does nothing, so an unchanged update does not restart the
        // publisher or subscriber.
        if (config == null || config.Equals(Config))
        {
            return;
        }

        // A copy is stored so later changes to the caller's object do not alter the active
        // configuration.
        Config = new AisDataServiceConfig(config);
        ApplyConfig();
        NotifyConfigChanged();
    }

    private void ApplyConfig()
    {
        // Disposing the current workers first means only one publisher or subscriber exists at a
        // time.
        Unload();

        var positionSource = Geographic2DSources.FirstOrDefault(s => s.Id == Config.PositionId);

        if (Config.IsPublisher)
        {
            // Falls back to the first available AIS source when the configured id matches none.
            var source = AisDataSentenceSources.FirstOrDefault(s => s.Id == Config.DataSourceId) ?? AisDataSentenceSources.FirstOrDefault();
            AisDataPublisherService = new AisDataPublisher(aisService, repositoryCache, source!, Config.RestrictRange, Config.MaxTargets, positionSource); 
        }
        else
        {
            // The subscriber is separate from the publisher because it was understandable that a user might not want
            // to publish the data for security reasons but could still be interested in viewing it on another device.
            if (repositoryCache != null)
            {
                // A subscriber is created only when a repository cache exists; otherwise neither
                // worker runs.
                AisDataSubscriberService = new AisDataSubscriber(aisService, repositoryCache, Config.RestrictRange, Config.MaxTargets, Config.MaxRange, positionSource);
            }
        }
    }

    public void Load()
    {
        ApplyConfig();
    }

    public void Unload()
    {
        AisDataPublisherService?.Dispose();
        AisDataPublisherService = null;
        AisDataSubscriberService?.Dispose();
        AisDataSubscriberService = null;
    }

    private void OnAisServiceChanged(object? sender, EventArgs e)
    {
        NotifyConfigChanged();
    }

    public void Dispose()
    {
        Unload();
        aisService.ConfigChanged -= OnAisServiceChanged;
    }
}
