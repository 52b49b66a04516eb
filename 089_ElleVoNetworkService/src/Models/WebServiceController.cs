/*
 * Owns the connection to the network back end. It reads and writes its settings as XML and
 * connects to Redis and MongoDB with retries. It then creates one client per imported factory,
 * gives it the shared cache and Mongo client, and loads the clients concurrently. LoadAsync and
 * Unload form a cycle driven by a new CancellationTokenSource on each load: Unload cancels it,
 * removes the clients and disposes the cache. UpdateServerConfigAsync runs Unload, applies the new
 * settings, then calls LoadAsync. Ribbon buttons open the configuration dialog and the status
 * tool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.Configuration;
using ElleVo.Configuration.License;
using ElleVo.Framework.Results;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.ViewModels;
using ElleVo.Common;
using MongoDB.Driver;
using StackExchange.Redis;
using ElleVo.NetworkService.PubSub;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Provides <see cref="INetworkServiceClient" /> objects used to interact with services built upon the
    /// common communication architecture.
    /// </summary>
    [Export(typeof (IWebServiceController))]
    [Export(typeof (IMongoClientProvider))]
    internal class WebServiceController : IWebServiceController
    {
        private const string ControllerName = "Web services controller";
        /// <summary>
        /// Fixed identifier returned by Id, the same on every run.
        /// </summary>
        private static readonly Guid ControllerId = new Guid("{363933FD-FC17-4DC3-A9EF-FE76D4DA0A45}");
        private static TimeSpan KeepAliveInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// These are the network protocol clients that can be contructed
        /// </summary>
        [ImportMany]
        private IEnumerable<INetworkServiceClientFactory> clientFactories;

        /// <summary>
        /// These are the protocol clients that have been created (one for each protocol format)
        /// </summary>
        private readonly List<INetworkServiceClient> serviceClients;

        /// <summary>
        /// Replaced on every LoadAsync and cancelled by Unload. Its token reaches the job runner,
        /// the retry loops, each client and the monitor.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Holds jobs as they are running and run upcoming jobs in the queue
        /// </summary>
        [Import]
        private IJobRunner networkJobRunner;

        // config element that contains the configuration of the service clients that is loaded on first load.
        private const string AssetServiceName = "AssetService.svc";
        private const string FileServiceName = "FileService.svc";
        /// <summary>
        /// Per-client settings as XML. FromXElement sets it, ToXElement rebuilds it when clients
        /// exist, and LoadService reads it to apply each client's saved settings.
        /// </summary>
        private XElement clientServicesElement;
        private IShell shell;
        private readonly IAppConfiguration appConfiguration;

        [ImportingConstructor]
        public WebServiceController(IAppConfiguration appConfiguration)
        {
            this.appConfiguration = appConfiguration;
            // Starts as a default config; FromXElement or UpdateServerConfigAsync fill it in
            // later.
            ServerConfig = new PolyglotServerConfig();
            serviceClients = new List<INetworkServiceClient>();
        }

        public XElement ToXElement(XName name)
        {
            XElement element = new XElement(name);
            element.Add(ServerConfig.ToXElement("ServerConfig"));

            // With live clients, the section is rebuilt from them. With none, the element last
            // read by FromXElement is written back as it is, so saved client settings survive a
            // save made before loading or while disabled.
            if (serviceClients.Any())
            {
                clientServicesElement = new XElement("ServicesConfig");
                foreach (INetworkServiceClient serviceClient in serviceClients)
                {
                    XElement serviceElement = serviceClient.ToXElement("Service");
                    // LoadClientServiceConfig matches on this Id attribute when the XML is read
                    // back.
                    serviceElement.Add(new XAttribute("Id", serviceClient.Id));
                    serviceElement.Add(new XAttribute("Name", serviceClient.Name));
                    clientServicesElement.Add(serviceElement);
                }
            }

            if (clientServicesElement != null)
            {
                element.Add(clientServicesElement);
            }

            return element;
        }

        private static void LoadClientServiceConfig(INetworkServiceClient client, XElement clientServicesElement)
        {
            try
            {
                if (clientServicesElement == null)
                {
                    return;
                }

                // Matches the client by the Guid in the Id attribute. An entry without an Id makes
                // the cast throw, which the catch below swallows, so that client's settings are
                // left as they were.
                XElement serviceElement = clientServicesElement.Elements("Service")
                                                               .FirstOrDefault(i => (Guid)i.Attribute("Id") == client.Id);
                if (serviceElement != null)
                {
                    client.FromXElement(serviceElement);
                }
            }
            catch (Exception)
            {
            }
        }

        public void FromXElement(XElement element)
        {
            try
            {
                // A missing or unreadable ServerConfig element leaves the current server settings
                // unchanged.
                ServerConfig.FromXElement(element.Element("ServerConfig"));
            }
            catch
            {
            }
            // Only stored here; each client reads its own entry when LoadService runs. If the
            // element is absent this is null, and no client settings are applied.
            clientServicesElement = element.Element("ServicesConfig");
        }

        public Guid Id
        {
            get { return ControllerId; }
        }

        public string Name
        {
            get { return ControllerName; }
        }

        public string Description
        {
            get { return Name; }
        }

        /// <summary>
        /// Network protocol clients
        /// </summary>
        public IEnumerable<INetworkServiceClient> ServiceClients
        {
            get { return serviceClients; }
        }

        public PolyglotServerConfig ServerConfig { get; }

        public IRepositoryCache RepositoryCache { get; private set; }

        /// <summary>
        /// Set only after both Redis and MongoDB initialization have succeeded in LoadAsync.
        /// </summary>
        public IMongoClient MongoClient { get; private set; }

        public IPubSubClient PubSubClient { get; private set; }

        public IAssetCollectionService AssetCollectionService { get; private set; }

        /// <summary>
        /// Created in LoadAsync after both connections succeed; any earlier monitor is stopped
        /// before it is replaced.
        /// </summary>
        internal NetworkServiceMonitor NetworkServiceMonitor { get; private set; }

        public string GetNamespace(params string[] values)
        {
            // Needs RepositoryCache, which stays null until Redis initialization has finished in
            // LoadAsync.
            return RepositoryCache.GetProjectNamespace(values);
        }

        public string LocalStationdId
        {
            get { return RepositoryCache.StationId; }
        }

        public IJobRunner JobRunner
        {
            get { return networkJobRunner; }
        }

        /// <summary>
        /// Change notification for network client settings
        /// </summary>
        public event EventHandler ConfigChanged;

        private void NotifyConfigChanged()
        {
            // The handler is copied to a local so it cannot become null between the check and the
            // call. Exceptions from subscribers are swallowed so they do not reach the code that
            // changed the config.
            EventHandler handler = ConfigChanged;
            if (handler != null)
            {
                try {  handler(this, EventArgs.Empty); } catch { }
            }
        }

        /// <summary>
        /// This event notifies when a protocol client is added
        /// </summary>
        public event EventHandler<NetworkServiceClientEventArgs> ServiceClientAdded;

        private void NotifyServiceClientAdded(INetworkServiceClient value)
        {
            ServiceClientAdded?.Invoke(this, new NetworkServiceClientEventArgs(value));
        }

        /// <summary>
        /// This event notifies when a protocol client is removed
        /// </summary>
        public event EventHandler<NetworkServiceClientEventArgs> ServiceClientRemoved;

        private void NotifyServiceClientRemoved(INetworkServiceClient value)
        {
            ServiceClientRemoved?.Invoke(this, new NetworkServiceClientEventArgs(value));
        }

        private void OnDataLinkAdded(object sender, DataLinkEventArgs e)
        {
            // Keeps per-link subscriptions in step with the client's links, so a link added after
            // loading still raises ConfigChanged.
            e.DataLink.ConfigChanged += OnDataLinkConfigChanged;
        }

        private void OnDataLinkRemoved(object sender, DataLinkEventArgs e)
        {
            e.DataLink.ConfigChanged -= OnDataLinkConfigChanged;
        }

        public void ValidateLicense()
        {
            // NetworkServiceMonitor is created only by a successful LoadAsync, so call this only
            // after one.
            if (!NetworkServiceMonitor.IsLicenseValid)
            {
                throw new InvalidOperationException("WAN license is not present");
            }
        }

        /// <summary>
        /// Adds a <see cref="INetworkServiceClient" />.
        /// </summary>
        protected void AddServiceClient(INetworkServiceClient value)
        {
            // The client is added and announced before it is loaded; LoadService runs afterwards.
            serviceClients.Add(value);
            NotifyServiceClientAdded(value);
        }

        /// <summary>
        /// Passes any data link's config change up as the controller's ConfigChanged.
        /// </summary>
        private void OnDataLinkConfigChanged(object sender, EventArgs eventArgs)
        {
            NotifyConfigChanged();
        }

        /// <summary>
        /// Removes a <see cref="INetworkServiceClient" />.
        /// </summary>
        protected void RemoveServiceClient(INetworkServiceClient value)
        {
            if (value == null)
            {
                return;
            }

            // Only a client that is really in the list gets detached, so removing the same client
            // twice does nothing the second time.
            if (serviceClients.Remove(value))
            {
                value.DataLinkAdded -= OnDataLinkAdded;
                value.DataLinkRemoved -= OnDataLinkRemoved;
                foreach (IDataLink dataLink in value.DataLinks)
                {
                    dataLink.ConfigChanged -= OnDataLinkConfigChanged;
                }
                // UnloadAsync is started but not awaited, so ServiceClientRemoved is raised before
                // the client has finished unloading.
                value.UnloadAsync();

                NotifyServiceClientRemoved(value);
            }
        }

        /// <summary>
        /// Gets the server config.
        /// </summary>
        /// <returns></returns>
        public PolyglotServerConfig GetServerConfig()
        {
            // Returns a new instance built from the live config, not the live config itself.
            // Changes are applied through UpdateServerConfigAsync.
            return new PolyglotServerConfig(ServerConfig);
        }

        /// <summary>
        /// Updates the database server configuration.
        /// </summary>
        /// <param name="serverConfig">The server configuration.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public async Task UpdateServerConfigAsync(PolyglotServerConfig serverConfig)
        {
            if (serverConfig == null)
                throw new ArgumentNullException();

            // Unload runs first, so the clients, monitor and cache built from the old settings are
            // torn down before the new settings go in and the service reconnects.
            Unload();

            ServerConfig.Updatefrom(serverConfig);

            // Subscribers are notified after the settings change but before the reload, which may
            // take a long time because of the retries.
            NotifyConfigChanged();

            await LoadAsync();
        }

        /// <summary>
        /// Signals that the network service has been loaded and is ready
        /// </summary>
        public event EventHandler<EventArgs> ServiceLoaded;

        /// <summary>
        /// Signals that the network service has been unloaded
        /// </summary>
        public event EventHandler<EventArgs> ServiceUnloaded;

        /// <summary>
        /// Loads the web service and all network client services asynchronously.
        /// </summary>
        public async Task LoadAsync()
        {
            cancellationTokenSource = new CancellationTokenSource();
            // The job runner gets the new token even when the service is disabled and the method
            // returns early below.
            networkJobRunner.CancellationToken = cancellationTokenSource.Token;

            // Make sure this controller (and all children) know when to leave
            if (!ServerConfig.IsEnabled)
            {
                return;
            }

            ConfigurationOptions redisOptions = ConfigurationOptions.Parse(ServerConfig.RedisSettings.ConnectionString);
            // With AbortOnConnectFail off, StackExchange.Redis does not throw when the first
            // connect fails and keeps trying in the background.
            redisOptions.AbortOnConnectFail = false;
            var redisCache = new RedisCache(redisOptions)
            {
                ReadPreference = ServerConfig.RedisSettings.PreferSlave ? CommandFlags.PreferSlave : CommandFlags.None
            };

            MongoClientSettings mongoSettings = MongoClientSettings.FromUrl(new MongoUrl(ServerConfig.MongoSettings.ConnectionString));
            mongoSettings.HeartbeatInterval = TimeSpan.FromSeconds(30);
            var mongoClient = new MongoClient(mongoSettings);

            // Both connections start at the same time. Each retries until it succeeds or the token
            // is cancelled, and a cancel leaves the task in the Canceled state.
            Task initRedis = InitializeRedis(redisCache, cancellationTokenSource.Token);
            Task initMongo = InitializeMongo(mongoClient, cancellationTokenSource.Token);

            // Redis and MongoDB are essential, wait for it to be ready
            var initTasks = new List<Task> { initRedis, initMongo };
            try
            {
                while (initTasks.Count > 0)
                {
                    // WhenAny hands back the finished task without throwing, so a cancelled
                    // initialization shows up only in the Status check below.
                    Task task = await Task.WhenAny(initTasks);
                    // RepositoryCache is set as soon as the Redis task finishes, while the Mongo
                    // task may still be retrying.
                    if (task == initRedis)
                    {
                        // Assign the repository now
                        RepositoryCache = redisCache;
                    }

                    initTasks.Remove(task);
                }
            }
            
            catch (Exception)
            {
            }

            // Clients, pub/sub and the monitor start, and ServiceLoaded is raised, only when both
            // connections succeeded; after a cancel nothing is raised.
            if (initRedis.Status == TaskStatus.RanToCompletion
                && initMongo.Status == TaskStatus.RanToCompletion)
            {
                RepositoryCache = redisCache;
                MongoClient = mongoClient;

                // Start Redis pub/sub net chatter and mongo logging
                PubSubClient = new RedisPubSubClient(RepositoryCache);
                
                // A monitor left over from an earlier load is stopped before it is replaced.
                NetworkServiceMonitor?.Stop();
                NetworkServiceMonitor = new NetworkServiceMonitor(redisCache, mongoClient, appConfiguration, cancellationTokenSource.Token);

                // Get all client factories and get them loaded
                string serviceName = string.Empty;
                List<INetworkServiceClient> networkServiceClients = new List<INetworkServiceClient>();
                // One client is created per imported factory. A factory that throws is traced and
                // skipped, and the remaining factories still run.
                foreach (INetworkServiceClientFactory clientFactory in clientFactories)
                {
                    try
                    {
                        // Clients that implement the Redis or Mongo client interfaces get the
                        // shared connections before they are added to the list.
                        INetworkServiceClient client = clientFactory.CreateNetworkServiceClient(this);
                        serviceName = client.Name;
                        (client as IRedisNetworkServiceClient)?.InjectRepositoryCache(RepositoryCache);
                        (client as IMongoNetworkServiceClient)?.InjectMongoClient(mongoClient);
                        networkServiceClients.Add(client);
                        AddServiceClient(client);
                    }
                    catch (Exception exc)
                    {
                        Trace.WriteLine("Failed to load network service " + serviceName + ": " + exc.GetBaseException().Message);
                    }
                }

                // Load each service client
                List<Task> serviceTasks = new List<Task>();
                foreach (INetworkServiceClient client in networkServiceClients)
                {
                    // Clients load concurrently, each one in its own retry loop.
                    serviceTasks.Add(LoadService(client, cancellationTokenSource.Token));
                }

                // Waits until every client has loaded. Each client retries until it succeeds, so
                // this lasts as long as the slowest one.
                await Task.WhenAll(serviceTasks);

                ServiceLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the service asynchronously
        /// </summary>
        /// <returns></returns>
        private async Task LoadService(INetworkServiceClient client, CancellationToken ct)
        {
            int retryCount = 0;
            // Delays come from retryPolicy using a growing retry count: 0 after the first failure,
            // 1 after the second, and so on.
            var retryPolicy = new ExponentialRetry(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(2));
            // The client gets the same token, so Unload can cancel it.
            client.CancellationToken = ct;
            while (true)
            {
                try
                {
                    try
                    {
                        // Saved settings are applied before every attempt, and a failure to apply
                        // them does not stop the load attempt.
                        LoadClientServiceConfig(client, clientServicesElement);
                    }
                    catch (Exception exc)
                    {
                        UpdateStatus(exc.Message);
                    }

                    await client.LoadAsync();
                    break;
                } 
                catch (Exception exc)
                {
                    UpdateStatus(exc.Message);
                }

                TimeSpan delay = retryPolicy.NextRetryInterval(retryCount++);
                UpdateStatus($"Failed to load {client.Name}. Retry again in {delay.TotalSeconds:F1} seconds");
                // Cancelling the token makes this delay throw outside the try. That ends the loop
                // and the whole call, and the data link subscriptions below are never made.
                await Task.Delay(delay, ct);
            }

            // Load the client config because services can be loaded in nay order
            try
            {
                LoadClientServiceConfig(client, clientServicesElement);
            }
            catch (Exception exc)
            {
                UpdateStatus(exc.Message);
            }

            // Subscriptions are made only after a successful load; RemoveServiceClient undoes
            // them.
            foreach (IDataLink dataLink in client.DataLinks)
            {
                dataLink.ConfigChanged += OnDataLinkConfigChanged;
            }
            client.DataLinkAdded += OnDataLinkAdded;
            client.DataLinkRemoved += OnDataLinkRemoved;
        }

        private async Task InitializeRedis(RedisCache redisCache, CancellationToken ct)
        {
            int retryCount = 0;
            var retryPolicy = new ExponentialRetry(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(2));
            while (true)
            {
                try
                {
                    // InitializeService runs on a pool thread. If ct is already cancelled,
                    // Task.Run returns a cancelled task and the await throws into the catch.
                    var initTask = Task.Run(() => { redisCache.InitializeService(ct); }, ct);
                    await initTask;
                    if (initTask.IsCompleted)
                    {
                        break;
                    }
                }
                catch (Exception exc)
                {
                    UpdateStatus(exc.Message);
                }

                TimeSpan delay = retryPolicy.NextRetryInterval(retryCount++);
                UpdateStatus($"Failed to initialize redis. Retry again in {delay.TotalSeconds:F1} seconds");
                // On cancel this delay throws outside the try, ending initialization in the
                // Canceled state that LoadAsync checks.
                await Task.Delay(delay, ct);
            }
        }

        private async Task InitializeMongo(MongoClient mongoClient, CancellationToken ct)
        {
            int retryCount = 0;
            var retryPolicy = new ExponentialRetry(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(2));
            while (true)
            {
                try
                {
                    // A test database is used to determine success
                    IMongoDatabase db = mongoClient.GetDatabase("connectionTest");
                    // The linked source puts a 10-second limit on each ping on top of the outer
                    // token. A timeout throws and is retried like any other failure.
                    using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
                    {
                        cts.CancelAfter(10000);
                        // Success means only that the server answered the ping; the loop is left
                        // only after that.
                        await db.RunCommandAsync((Command<MongoDB.Bson.BsonDocument>)"{ping:1}", cancellationToken: cts.Token);
                        break;
                    }
                }
                catch (Exception exc)
                {
                    UpdateStatus(exc.Message);
                }

                TimeSpan delay = retryPolicy.NextRetryInterval(retryCount++);
                UpdateStatus($"Failed to initialize mongo. Retry again in {delay.TotalSeconds:F1} seconds");
                await Task.Delay(delay, ct);
            }
        }

        private void UpdateStatus(string status)
        {
        }

        /// <summary>
        /// Stops the monitor service.
        /// </summary>
        public void Unload()
        {
            // Stopping the monitor and cancelling the token first ends the retry loops and
            // background work before the clients are removed.
            NetworkServiceMonitor?.Stop();

            cancellationTokenSource?.Cancel();
            
            // These calls are kind of asynchronous, but the client handle disposal before returning (and invoking deactivate)
            ServerConfig.Disable();

            // ToList takes a snapshot because RemoveServiceClient removes from serviceClients
            // during the loop.
            foreach (INetworkServiceClient client in serviceClients.ToList())
            {
                RemoveServiceClient(client);
            }

            RepositoryCache?.Dispose();

            ServiceUnloaded?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Creates the asset collection service.
        /// </summary>
        /// <param name="assetTypeNamespace">The asset type namespace.</param>
        /// <returns></returns>
        public IAssetCollectionService CreateAssetCollectionService(string assetTypeNamespace)
        {
            // Passes MongoClient, which is null until LoadAsync has connected to both Redis and
            // MongoDB.
            return new MongoAssetCollectionService(assetTypeNamespace, this, MongoClient);
        }

        public void CloseChannel(ICommunicationObject channel)
        {
            try
            {
                // Tries a graceful close first. On communication or timeout errors the channel is
                // aborted and the error is only traced; any other error is traced, aborted and
                // rethrown.
                channel.Close();
            }
            catch (CommunicationException commEx)
            {
                Trace.WriteLine(commEx.Message);
                channel.Abort();
            }
            catch (TimeoutException timeoutEx)
            {
                Trace.WriteLine(timeoutEx.Message);
                channel.Abort();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                channel.Abort();
                throw;
            }
        }

        /// <summary>
        /// Initializes the specified application.
        /// </summary>
        /// <param name="shell">The application.</param>
        public void Initialize(IShell shell)
        {
            // A null shell is ignored, and no ribbon buttons are added.
            if (shell == null)
                return;

            this.shell = shell;

            var ribbon = shell.Ribbon;
            // Without a ribbon no buttons are added, but the shell is still kept.
            if (ribbon != null)
            {
                // Add tool for configuring network services.
                GroupData group = ribbon.FindOrCreateGroup(LocalizedResources.Strings.Setup,
                    LocalizedResources.Strings.ConfigureGroup, 0);

                // Both buttons use this same icon.
                var image = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/NetworkMap.png"));

                // This button is enabled only for administrators, through
                // CanConfigureNetworkServices.
                group.ControlDataCollection.Add(new ButtonData
                {
                    Label = "Network Services",
                    Command = new DelegateResultCommand(ConfigureNetworkServices, CanConfigureNetworkServices),
                    SmallImageSource = image,
                    ToolTipImageSource = image,
                    KeyTip = "N"
                });

                // Add view network services tool
                group = ribbon.FindOrCreateGroup(LocalizedResources.Strings.View, LocalizedResources.Strings.Windows, 0);
                // The view button has no can-execute check, so it is always available.
                group.ControlDataCollection.Add(new ButtonData
                {
                    Label = "Network Services",
                    Command = new DelegateResultCommand(ViewNetworkServices, null),
                    SmallImageSource = image,
                    ToolTipImageSource = image,
                    KeyTip = "N"
                });
            }
        }

        private IEnumerable<IResult> ConfigureNetworkServices()
        {
            // Opens the configuration dialog with OK and Cancel buttons and gives it this
            // controller.
            yield return Show.ScreenDialog(new ConfigureNavViewNetworkServiceViewModel(this, DialogButtons.Ok | DialogButtons.Cancel), null, null);
        }

        private bool CanConfigureNetworkServices()
        {
            return Security.IsAdministrator;
        }

        private IEnumerable<IResult> ViewNetworkServices()
        {
            // Opens the status tool window bound to this controller.
            yield return Show.Tool(new WebServiceControllerViewModel(this), 1);
        }
    }
}
