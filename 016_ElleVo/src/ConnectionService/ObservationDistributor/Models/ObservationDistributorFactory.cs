/*
 * MEF-exported factory that builds local and remote observation distributor connections, either
 * fresh or from saved XML chosen by the element's Type attribute, and gives each one a logger from
 * the imported logger factory.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.ConnectionService.Interfaces;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.ObservationDistributor.Models;

[Export(typeof(IConnectionFactory))]
public class ObservationDistributorFactory : IConnectionFactory
{
    private readonly ILoggerFactory loggerFactory;

    [ImportingConstructor]
    public ObservationDistributorFactory(ILoggerFactory loggerFactory)
    {
        this.loggerFactory = loggerFactory;
    }

    public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
    {
        // The new config gets a freshly generated id rather than defaultId, while a non-blank
        // defaultName replaces the built-in name.
        var localConfig = new LocalConfig();
        if (!string.IsNullOrWhiteSpace(defaultName))
            localConfig.BaseConfig.Name = defaultName;

        return new LocalObservationDistributor(localConfig, loggerFactory.CreateLogger<ObservationDistributor>());
    }

    public IConnection CreateConnection(XElement element)
    {
        var type = (string)element.Attribute("Type");
        if (type == "LocalObservationDistributor")
        {
            // The config is read from the element first, and then the distributor reads the same
            // element again through its own FromXElement.
            var localObservationDistributor = new LocalObservationDistributor(LocalConfig.Create(element),
                loggerFactory.CreateLogger<ObservationDistributor>());
            localObservationDistributor.FromXElement(element);
            return localObservationDistributor;
        }

        if (type == "RemoteObservationDistributor")
        {
            var remoteObservationDistributor = new RemoteObservationDistributor(RemoteConfig.Create(element),
                loggerFactory.CreateLogger<ObservationDistributor>());
            remoteObservationDistributor.FromXElement(element);
            return remoteObservationDistributor;
        }

        // Any other Type value, including a missing attribute, yields null.
        return null;
    }

    public IConnection CreateRemoteConnection(XElement element)
    {
        // Matches a different Type value than CreateConnection and wraps only the base settings,
        // so the resulting remote config starts with IsEnabled false.
        if ((string)element.Attribute("Type") == "ObservationDistributor")
            return new RemoteObservationDistributor(RemoteConfig.Create(BaseConfig.Create(element)),
                loggerFactory.CreateLogger<ObservationDistributor>());

        return null;
    }

    public void DestroyConnection(IConnection value)
    {
    }

    public string TypeName => "Observation Distributor";
    public string TypeDescription => "Observation Distributor";
    public string LicenseGroup => string.Empty;
    public Type LocalType => typeof(LocalObservationDistributor);
    public Type RemoteType => typeof(RemoteObservationDistributor);
}
