/*
 * Keeps the local connection list in step with a web service, as shared assets of the "connection"
 * type and namespace. Load creates a network data link for each existing connection, subscribes to
 * connection added and removed events and to remote pub/sub changes, and schedules a first sync.
 * Each local or remote change reschedules the timer, and the job it runs passes this object, as
 * the IAssetSyncService, to SharedAssetSync.DoSync. Through that interface it supplies local items
 * and pending removals and applies remote items that are added, updated or removed. Unload
 * reverses Load's subscriptions and cleans up the data links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.ConnectionService.NetworkServices
{
  internal class ConnectionSyncService : ReliableDataLink, IAssetSyncService
  {
    #region private fields

    private const string ConnectionTypeNameSpace = "connection";
    private readonly IConnectionService connectionService;
    private readonly IWebServiceController webServiceController;
    /// <summary>
    /// Guards itemsToRemove, which the removal handler fills and which ItemsToRemove and
    /// NotifyItemRemoved read and trim.
    /// </summary>
    private readonly object syncLock;
    private readonly List<Guid> itemsToRemove;
    private readonly List<IDataLink> networkServiceClients;
    private static readonly Guid ConnectionTypeId = new Guid("{324E5B45-8E3B-4C6B-A67C-17F33D5F068F}");

    #endregion

    #region constructors

    public ConnectionSyncService(IConnectionService connectionService, IWebServiceController webServiceController)
      : base(webServiceController.JobRunner)
    {
      this.connectionService = connectionService;
      this.webServiceController = webServiceController;
      // A new id for each instance; OnRemoteChange ignores pub/sub messages whose sender equals
      // it.
      LocalServiceId = Guid.NewGuid();
      syncLock = new object();
      itemsToRemove = new List<Guid>();
      networkServiceClients = new List<IDataLink>();
    }

    #endregion

    #region IName implementation

    public override Guid Id => connectionService.Id;

    public override string Name => connectionService.Name;

    public override string Description => connectionService.Description;

    #endregion

    #region IAssetSyncService implementation

    public Guid AssetTypeId => ConnectionTypeId;

    public string AssetTypeNamespace => ConnectionTypeNameSpace;

    public Guid LocalServiceId { get; }

    public event EventHandler<DataLinkEventArgs> DataLinkAdded;

    public event EventHandler<DataLinkEventArgs> DataLinkRemoved;

    /// <summary>
    /// Each enumeration wraps the current connections in new ConnectionAsset objects, lazily.
    /// </summary>
    public IEnumerable<ISharedAsset> LocalItems
    {
      get
      {
        foreach (IConnection connection in connectionService.Connections)
          yield return new ConnectionAsset(connection);
      }
    }

    /// <summary>
    /// Returns a copy taken under the lock, so the caller can enumerate it while handlers keep
    /// adding ids or NotifyItemRemoved removes them.
    /// </summary>
    public IEnumerable<Guid> ItemsToRemove { get { lock (syncLock) { return itemsToRemove.ToList(); } } }

    public IEnumerable<IDataLink> DataLinks
    {
      get
      {
        foreach (IDataLink client in networkServiceClients)
          yield return client;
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

    #endregion

    #region event handlers

    /// <summary>
    /// HandleConnectionAdded subscribes ConfigChanged, so any earlier subscription is taken off
    /// first and a connection added through this handler holds one subscription;
    /// HandleConnectionRemoved takes it off again.
    /// </summary>
    private void OnConnectionAdded(object sender, ConnectionEventArgs e)
    {
      e.Connection.ConfigChanged -= OnConnectionConfigChanged;
      HandleConnectionAdded(e.Connection);
      // An immediate sync is scheduled only when the new connection reports IsUpdated; otherwise a
      // later ConfigChanged starts it.
      if (e.Connection.IsUpdated)
        LoadTimer(TimeSpan.Zero);
    }

    private void OnConnectionRemoved(object sender, ConnectionEventArgs e)
    {
      // The id stays queued until NotifyItemRemoved takes it out.
      lock (syncLock)
        itemsToRemove.Add(e.Connection.Id);

      e.Connection.ConfigChanged -= OnConnectionConfigChanged;
      HandleConnectionRemoved(e.Connection);
      // A removal always schedules an immediate sync, unlike an addition.
      LoadTimer(TimeSpan.Zero);
    }

    private void OnConnectionConfigChanged(object sender, EventArgs e)
    {
      IConnection connection = sender as IConnection;
      if (connection == null)
        return;

      if (connection.IsUpdated)
        LoadTimer(TimeSpan.Zero);
    }

    public void OnRemoteChange(string channel, Guid sender)
    {
      if (sender == LocalServiceId)
        return;
      // A remote change is synced after a delay from Extensions.Random rather than at once.
      LoadTimer(Extensions.Random(TimeSpan.FromMilliseconds(500)));
    }

    #endregion

    #region public methods

    public void Load()
    {
      // Existing connections are attached before the events are subscribed; an exception from one
      // connection is swallowed so the rest still get their data links.
      foreach (IConnection connection in connectionService.Connections)
      {
        try
        {
          HandleConnectionAdded(connection);
        }
        catch
        {
        }
      }

      connectionService.ConnectionAdded += OnConnectionAdded;
      connectionService.ConnectionRemoved += OnConnectionRemoved;

      webServiceController.PubSubClient.Subscribe<Guid>(
        webServiceController.GetNamespace(AssetTypeNamespace),
        OnRemoteChange);

      // The first sync is also scheduled with a delay from Extensions.Random.
      LoadTimer(Extensions.Random(TimeSpan.FromMilliseconds(250)));
    }

    public void Unload()
    {
      connectionService.ConnectionAdded -= OnConnectionAdded;
      connectionService.ConnectionRemoved -= OnConnectionRemoved;

      // Only connections still in the list lose the ConfigChanged handler here.
      foreach (IConnection connection in connectionService.Connections)
        connection.ConfigChanged -= OnConnectionConfigChanged;

      // Each link is cleaned up and announced as removed before the list is emptied.
      for (int i = 0; i < networkServiceClients.Count; ++i)
      {
        networkServiceClients[i].Cleanup();
        NotifyDataLinkRemoved(networkServiceClients[i]);
      }
      networkServiceClients.Clear();

      webServiceController.PubSubClient.Unsubscribe(
        webServiceController.GetNamespace(AssetTypeNamespace));
    }

    #endregion

    #region private methods

    /// <summary>
    /// ConfigChanged is subscribed even when the connection gives no client, so its changes still
    /// trigger a sync.
    /// </summary>
    private void HandleConnectionAdded(IConnection value)
    {
      value.ConfigChanged += OnConnectionConfigChanged;
      IDataLink client = value.CreateNetworkServiceClient(webServiceController);
      if (client != null)
      {
        networkServiceClients.Add(client);
        NotifyDataLinkAdded(client);
      }
    }

    private void HandleConnectionRemoved(IConnection value)
    {
      value.ConfigChanged -= OnConnectionConfigChanged;
      // A connection's data link is found by having the same Id as the connection.
      IDataLink client = networkServiceClients.FirstOrDefault(i => i.Id == value.Id);
      if (client != null)
      {
        networkServiceClients.Remove(client);
        NotifyDataLinkRemoved(client);
      }
    }

    private void DoSync(CancellationToken cancellationToken)
    {
      SharedAssetSync.DoSync(this, webServiceController, cancellationToken);
    }

    /// <summary>
    /// Each job runs DoSync with its cancellation token and reports through HandleJobCompleted and
    /// HandleJobException.
    /// </summary>
    protected override Job CreateJob()
    {
      return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
    }

    public void NotifyItemRemoved(Guid id)
    {
      lock (syncLock)
        itemsToRemove.Remove(id);
    }

    public void NotifyItemUpdating(Guid id)
    {
    }

    /// <summary>
    /// Stores the version the sync reported and calls NotifyConfigChanged; an unknown id is
    /// ignored.
    /// </summary>
    public void NotifyItemUpdated(Guid id, string version)
    {
      IConnection connection = connectionService.Connections.FirstOrDefault(i => i.Id == id);
      if (connection != null)
      {
        connection.RowVersion = version;
        connection.NotifyConfigChanged();
      }
    }

    public bool CanAddItem(Guid id)
    {
      IConnection connection = connectionService.Connections.FirstOrDefault(i => i.Id == id);
      // False for an unknown id (null compared with true) and for a remote connection; true only
      // for a local one.
      return connection?.IsLocal == true;
    }

    public void AddItem(SharedAsset item)
    {
      // A shared item whose id already exists locally is ignored, so no duplicate is added.
      if (connectionService.Connections.FirstOrDefault(i => i.Id == item.Id) != null)
        return;

      IConnection connection = connectionService.ConnectionFactoryCollection.CreateRemoteConnection(item.Element);
      if (connection == null)
        return;

      // The remote connection is added with the version of the shared item.
      connection.RowVersion = item.Version;
      connectionService.Add(connection);
    }

    public bool CanRemoveItem(Guid id)
    {
      IConnection connection = connectionService.Connections.FirstOrDefault(i => i.Id == id);
      // True for an unknown id (null is not true) and for a remote connection; a local connection
      // gives false.
      return connection?.IsLocal != true;
    }

    public void RemoveItem(Guid id)
    {
      IConnection connection = connectionService.Connections.FirstOrDefault(i => i.Id == id);
      // Local connections are never removed by the sync, matching CanRemoveItem.
      if (connection != null && !connection.IsLocal)
        connectionService.Remove(connection);
    }

    public void UpdateItem(SharedAsset item)
    {
      IConnection connection = connectionService.Connections.FirstOrDefault(i => i.Id == item.Id);
      if (connection != null)
      {
        // Applies the network configuration first, then the version, then calls
        // NotifyConfigChanged.
        connection.ApplyNetworkConfiguration(item.Element);
        connection.RowVersion = item.Version;
        connection.NotifyConfigChanged();
      }
    }

    #endregion

    public bool UploadsLicensed { get { return true; } }
  }
}
