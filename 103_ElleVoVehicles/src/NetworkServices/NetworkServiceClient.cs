/*
 * Exposes the vehicle sync service to the network service host as one client that can be switched
 * on and off, and saves and restores its enabled flag and per-link settings as XML. LoadAsync
 * creates a VehicleSyncService, relays its DataLinkAdded and DataLinkRemoved events as this
 * object's own, and then announces the sync service itself. UnloadAsync reverses this and drops
 * the instance. Toggling IsEnabled runs the matching load or unload. Both return completed tasks,
 * so that work finishes before ConfigChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Framework;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.Vehicles.NetworkServices
{
  class NetworkServiceClient : BindableObject, INetworkServiceClient
  {
    private const string ServiceName = "Vehicles";
    private static readonly Guid ServiceId = new Guid("FA34168B-ED0A-488E-B7E8-6C63E495A91E");

    #region Fields

    private readonly IVehicleService vehicleService;
    private readonly IWebServiceController networkDataService;
    private VehicleSyncService vehicleSyncService;
    private bool isEnabled;

    #endregion

    #region Constructors/Cleanup

    public NetworkServiceClient(IVehicleService vehicleService,
      IWebServiceController networkDataService)
    {
      // Enabled by default, so a LoadAsync call made before any configuration is read creates the
      // sync service.
      isEnabled = true;
      this.vehicleService = vehicleService;
      this.networkDataService = networkDataService;
      this.CancellationToken = CancellationToken.None;
    }

    #endregion

    public string DisplayName => ServiceName;

    #region IXSerializable implementation

    public XElement ToXElement(XName name)
    {
      var element = new XElement(name, new XAttribute("Enabled", isEnabled));

      // DataLinks is empty until LoadAsync has run, so before loading or after unloading the
      // output carries only the Enabled attribute.
      if(DataLinks.Any())
      {
        var links = new XElement("Links");

        foreach (var link in DataLinks)
        {
          links.Add(link.ToXElement("Link"));
        }

        element.Add(links);
      }

      return element;
    }

    public void FromXElement(XElement element)
    {
      if (element == null)
        return;

      // Set data link (publisher/subscriber) configuration
      var links = element.Element("Links");
      if (links != null)
      {
        foreach (var link in links.Elements("Link"))
        {
          // A Link entry without an Id attribute, or whose Id matches no currently loaded link, is
          // skipped.
          var linkId = (Guid?) link.Attribute("Id");
          if (linkId != null)
          {
            var dataLink = DataLinks.FirstOrDefault(i => i.Id == linkId.Value);
            if (dataLink != null)
            {
              // An error in one link's settings is discarded, so the remaining links are still
              // applied.
              try { dataLink.FromXElement(link); } catch { }
            }
          }
        }
      }

      // Set through the property after the links are applied, so a changed value loads or unloads
      // the sync service and raises ConfigChanged. A missing attribute keeps the current state.
      IsEnabled = (bool?)element.Attribute("Enabled") ?? isEnabled;
    }

    #endregion

    #region IUniqueName implementation

    public Guid Id => ServiceId;
    public string Name => ServiceName;

    public string Description =>
      "Vehicle network service client";

    #endregion

    #region IEnabled implementation

    public bool IsEnabled
    {
      get => isEnabled;
      set
      {
        // Returns early on an unchanged value, so repeated sets neither reload nor raise
        // ConfigChanged.
        if (value == isEnabled)
          return;

        if (value)
          EnableAsync();
        else
          DisableAsync();

        ConfigChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    #endregion

    public event EventHandler ConfigChanged;
    public CancellationToken CancellationToken { get; set; }

    #region IDataLinkProvider implementation

    /// <summary>
    /// Rebuilt on each enumeration: the sync service first, then its publishers and subscriber.
    /// Nothing is yielded while not loaded.
    /// </summary>
    public IEnumerable<IDataLink> DataLinks
    {
      get
      {
        if (vehicleSyncService != null)
        {
          yield return vehicleSyncService;

          foreach (var link in vehicleSyncService.DataLinks)
          {
            yield return link;
          }
        }
      }
    }

    public event EventHandler<DataLinkEventArgs> DataLinkAdded;
    public event EventHandler<DataLinkEventArgs> DataLinkRemoved;

    private void NotifyDataLinkAdded(IDataLink value)
    {
      DataLinkAdded?.Invoke(this, new DataLinkEventArgs(value));
    }

    private void NotifyDataLinkRemoved(IDataLink value)
    {
      DataLinkRemoved?.Invoke(this, new DataLinkEventArgs(value));
    }

    #endregion

    public Task LoadAsync()
    {
      if (IsEnabled)
      {
        // The handlers are attached before Load, so the publishers Load creates for existing
        // vehicles are already relayed to this client's listeners.
        vehicleSyncService = new VehicleSyncService(vehicleService, 
          networkDataService);
        vehicleSyncService.DataLinkAdded +=
          (o, e) => NotifyDataLinkAdded(e.DataLink);
        vehicleSyncService.DataLinkRemoved +=
          (o, e) => NotifyDataLinkRemoved(e.DataLink);
        vehicleSyncService.Load();
        NotifyDataLinkAdded(vehicleSyncService);
      }

      return Task.CompletedTask;
    }

    public Task UnloadAsync()
    {
      if (vehicleSyncService != null)
      {
        vehicleSyncService.Unload();
        NotifyDataLinkRemoved(vehicleSyncService);
        vehicleSyncService = null;
      }

      return Task.CompletedTask;
    }

    #region Private Members

    /// <summary>
    /// When enabling, the isEnabled flag is set before loading and cleared if loading fails; errors are shown to the user instead
    /// of propagating from async void.
    /// </summary>
    private async void EnableAsync()
    {
      try
      {
        // Set before loading because LoadAsync does nothing unless IsEnabled is already true.
        isEnabled = true;
        await LoadAsync();
      }
      catch (Exception ex)
      {
        isEnabled = false;
        MessageBox.Show(ex.Message);
      }
    }

    private async void DisableAsync()
    {
      try
      {
        await UnloadAsync();
        // Cleared only after a successful unload. If unloading throws, the flag stays true and
        // only the message is shown.
        isEnabled = false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    #endregion
  }
}
