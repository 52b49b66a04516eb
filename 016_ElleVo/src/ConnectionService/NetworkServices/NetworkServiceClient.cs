/*
 * Provides the "Connections" network service client: a MEF-exported factory builds one per web
 * service controller, and the client owns at most one ConnectionSyncService while enabled.
 * LoadAsync creates and loads the sync service and forwards its data link events; UnloadAsync
 * unloads it and drops it. Both run synchronously and return a completed task. The enabled flag is
 * kept as an "Enabled" XML attribute, and changing IsEnabled loads or unloads the sync service and
 * raises ConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.ConnectionService.NetworkServices
{
  [Export(typeof(INetworkServiceClientFactory))]
  internal class NetworkServiceClientFactory : INetworkServiceClientFactory
  {
    private readonly IConnectionService connectionService;

    [ImportingConstructor]
    public NetworkServiceClientFactory(IConnectionService connectionService)
    {
      this.connectionService = connectionService;
    }

    public INetworkServiceClient CreateNetworkServiceClient(IWebServiceController networkDataService)
    {
      return new NetworkServiceClient(connectionService, networkDataService);
    }
  }

  internal class NetworkServiceClient : INetworkServiceClient
  {
    #region private fields

    private const string ServiceName = "Connections";
    private readonly IConnectionService connectionService;
    private readonly IWebServiceController networkDataService;
    /// <summary>
    /// Null until LoadAsync runs while enabled, and again after UnloadAsync.
    /// </summary>
    private ConnectionSyncService connectionSyncService;
    private bool isEnabled;
    private static readonly Guid ServiceId = new Guid("{AC6DED7D-7460-4C87-97B8-467019A9DBF7}");

    #endregion

    public NetworkServiceClient(
      IConnectionService connectionService,
      IWebServiceController networkDataService)
    {
      isEnabled = true;
      this.connectionService = connectionService;
      this.networkDataService = networkDataService;
      CancellationToken = CancellationToken.None;
    }

    public event EventHandler ConfigChanged;

    public event EventHandler<DataLinkEventArgs> DataLinkAdded;

    public event EventHandler<DataLinkEventArgs> DataLinkRemoved;

    public string DisplayName => ServiceName;

    public XElement ToXElement(XName name)
    {
      return new XElement(name, new XAttribute("Enabled", isEnabled));
    }

    public void FromXElement(XElement element)
    {
      if (element == null)
        return;
      // A missing attribute keeps the current value; the value goes through the IsEnabled setter,
      // so a change also loads or unloads the sync service.
      IsEnabled = (bool?)element.Attribute("Enabled") ?? isEnabled;
    }

    public Guid Id => ServiceId;

    public string Name => ServiceName;

    public string Description => "Connection network service client";

    public bool IsEnabled
    {
      get => isEnabled;
      set
      {
        // Setting the current value does nothing, so no load or unload repeats.
        if (value == isEnabled)
          return;
        if (value)
          EnableAsync();
        else
          DisableAsync();
      }
    }

    public CancellationToken CancellationToken { get; set; }

    public IEnumerable<IDataLink> DataLinks
    {
      get
      {
        // Yields the sync service first, then its per-connection links; nothing while unloaded.
        if (connectionSyncService != null)
        {
          yield return connectionSyncService;
          foreach (IDataLink client in connectionSyncService.DataLinks)
            yield return client;
        }
      }
    }

    private void NotifyDataLinkAdded(IDataLink value)
    {
      DataLinkAdded?.Invoke(this, new DataLinkEventArgs(value));
    }

    private void NotifyDataLinkRemoved(IDataLink value)
    {
      DataLinkRemoved?.Invoke(this, new DataLinkEventArgs(value));
    }

    #region public methods

    public Task LoadAsync()
    {
      // When the client is disabled, LoadAsync creates nothing and still returns a completed task.
      if (IsEnabled)
      {
        connectionSyncService = new ConnectionSyncService(connectionService, networkDataService);
        // The handlers are attached before Load so links created during Load are forwarded; the
        // sync service itself is announced after its links.
        connectionSyncService.DataLinkAdded += (o, e) => NotifyDataLinkAdded(e.DataLink);
        connectionSyncService.DataLinkRemoved += (o, e) => NotifyDataLinkRemoved(e.DataLink);
        connectionSyncService.Load();

        NotifyDataLinkAdded(connectionSyncService);
      }

      return Task.CompletedTask;
    }

    public Task UnloadAsync()
    {
      if (connectionSyncService != null)
      {
        connectionSyncService.Unload();
        // Removal is announced after Unload has already announced and cleaned up the
        // per-connection links.
        NotifyDataLinkRemoved(connectionSyncService);
        connectionSyncService = null;
      }

      return Task.CompletedTask;
    }

    #endregion

    #region private methods

    /// <summary>
    /// async void has no caller to await it, so errors are caught and shown in a MessageBox.
    /// </summary>
    private async void EnableAsync()
    {
      try
      {
        // Set before LoadAsync, which checks IsEnabled; set afterwards, nothing would load.
        isEnabled = true;
        await LoadAsync();
        ConfigChanged?.Invoke(this, EventArgs.Empty);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    private async void DisableAsync()
    {
      try
      {
        // UnloadAsync does not check the flag, so clearing it afterwards is safe in this order.
        await UnloadAsync();
        isEnabled = false;
        ConfigChanged?.Invoke(this, EventArgs.Empty);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    #endregion
  }
}
