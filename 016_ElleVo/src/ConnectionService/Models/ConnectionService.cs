/*
 * Keeps the application's list of connections, saves and loads it as an XML config file, and
 * passes each connection through the load, loaded, unload and unloaded lifecycle. Connections read
 * from the config file are built by the factory collection and added through DoAdd. Connections
 * added at run time go through Add, which loads them first and then saves the config. Every add or
 * remove updates the shared list and the observation data source under the padlock. It then raises
 * ConnectionAdded or ConnectionRemoved on the UI dispatcher, which the tree, guidance and text
 * items listen to.
 */
using ElleVo.BigTextView;
using ElleVo.BigTextView.Models;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.ConnectionService.LocalizedResources;
using ElleVo.ConnectionService.ViewModels;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Guidance.Models;
using ElleVo.Modules.Ribbon;
using ElleVo.NavViewCore.Observations;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;


namespace ElleVo.ConnectionService.Models
{
    [Export(typeof(IConnectionService))]
    internal class ConnectionService : IConnectionService, IUniqueName, ILoadable, ILayoutItemFactory, IHaveUI
    {
		private const string ConfigFileName = "ConnectionService.xml";
		private const string StateFileName = "ConnectionServiceState.xml";

		/// <summary>
		/// Fixed identity returned by Id, so the service has the same unique name every time the
		/// program runs.
		/// </summary>
		public static Guid ConnectionServiceId = new Guid("84FB9143-40B7-4352-91F3-422890E7C907");
		/// <summary>
		/// Guards the connections list and the data source children; both are changed together
		/// inside one lock so they stay in step.
		/// </summary>
		private object padlock;
		private List<IConnection> connections;
		private DataSource dataSource;
		private IConnectionFactoryCollection connectionFactoryCollection;
		private ConnectionsMapCollectionViewModel mapCollectionViewModel;
		private ConnectionsMap3DCollectionViewModel map3DViewModel;
		private ConnectionsMap3DxCollectionViewModel map3DxViewModel;
		private ConnectionServiceGuidanceObject connectionsGuidanceObject;
		private ConnectionServiceTextItem connectionServiceTextItem;

		[Import]
        private ITextItemService textItemService;
        private IRibbon ribbon;

        /// <summary>
        /// MEF supplies the factory collection here; textItemService is filled by a field import
        /// after construction.
        /// </summary>
        [ImportingConstructor] 
        public ConnectionService(IConnectionFactoryCollection connectionsFactory)
		{
            padlock = new object();
            connections = new List<IConnection>();
            this.connectionFactoryCollection = connectionsFactory;
			this.dataSource = DataSourceFactory.Create(this);

			// The service's data source is registered at once, so connection data sources added
			// later as its children are visible to observers.
			RealTimeObservationService.Instance.AddDataSource(this.dataSource);
		}

        #region Config
        private string ConfigFilePath
        {
            get
            {
                return System.IO.Path.Combine(Config.LocalConfigProjectFolder, ConfigFileName);
            }
        }

        /// <summary>
        /// A null path falls back to the project config folder; any failure is traced and
        /// swallowed, so callers never see a save exception.
        /// </summary>
        public void SaveConfig(string filePath = null)
		{
            filePath = filePath ?? ConfigFilePath;

			try
			{
				lock (padlock)
				{
                    // Serialisation runs under the lock because ToConfigXElement walks the live
                    // connections list.
                    XDocumentHelper.SaveDocument(filePath, new XComment("Northwind Connections"), ToConfigXElement("Connections"));
                }
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Failed to save connections: {0}", e.GetBaseException().Message));
			}
		}

		public void LoadConfig(string filePath = null)
		{
            filePath = filePath ?? ConfigFilePath;

            try
		    {
                // The document helper hands the root element, expected to be named Connections, to
                // FromXElement.
                XDocumentHelper.LoadDocument(filePath, "Connections", FromXElement);
			}
			catch (Exception e)
			{
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to load connections config: {0}", e.GetBaseException().Message));
            }
		}

		private XElement ToConfigXElement(XName name)
		{
			XElement element = new XElement(name,
                new XAttribute("Version", "1.1"));

			foreach (IConnection connection in this.connections)
			{
                XElement item = connection.ToXElement("Connection");
                // A connection that serialises to null is left out of the file rather than
                // stopping the save.
                if (item != null)
                    element.Add(item);
            }
			return element;
		}

		private void FromXElement(XElement element)
		{
			if (element == null)
				return;

            // Each Connection element is tried separately, so one element that fails to build is
            // traced and skipped while the others still load.
            foreach (var item in element.Elements("Connection"))
			{
				try
				{
                    IConnection connection = connectionFactoryCollection.CreateConnection(item);
					if (connection != null)
					{
						// DoAdd is used instead of Add, so loading neither calls Load on the
						// connection nor rewrites the config file; Load() calls Load on each
						// connection afterwards.
						this.DoAdd(connection);
					}
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("Failed to load connection: {0}", e.GetBaseException().Message)); 
				}
			}
		}
        #endregion

        #region Serialisation of State
        private string StateFilePath
        {
            get
            {
                return System.IO.Path.Combine(Config.LocalStateProjectFolder, StateFileName);
            }
        }

        public void SaveState(string filePath = null)
		{
            filePath = filePath ?? this.StateFilePath;

			try
			{
				lock (padlock)
				{
                    XDocumentHelper.SaveDocument(filePath, new XComment("Northwind Connections State"), ToStateXElement("ConnectionsStates"));
                }
			}
			catch (Exception e)
			{
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to save connections state: {0}", e.GetBaseException().Message));
            }
		}

        private XElement ToStateXElement(XName name)
        {
            XElement element = new XElement(name,
                new XAttribute("Version", "1.1"));

            foreach (IConnection connection in this.connections)
            {
                XElement item = connection.ToStateXElement("ConnectionState");

                if (item != null)
                    element.Add(item);
            }
            return element;
        }

        public void LoadState()
		{
            var filepath = this.StateFilePath;
		}
        #endregion

        #region IUniqueName Members

        public Guid Id { get { return ConnectionServiceId; } }

        public string Name { get { return Strings.Connections; } }

        public string Description { get { return Strings.Connections; } }

        public NavViewCore.Observations.DataSource DataSource
        {
            get { return dataSource; }
        }
        #endregion

        #region Observations
        /// <summary>
        /// Gets the enumeration of connections.
        /// </summary>
        public IEnumerable<IConnection> Connections
        {
            get
            {
                // Returns a copy taken under the lock, so callers can enumerate while connections
                // are added or removed on other threads.
                lock (padlock)
                    return new List<IConnection>(connections);
            }
        }

        public IConnectionFactoryCollection ConnectionFactoryCollection
        {
            get
            {
                return this.connectionFactoryCollection;
            }
        }

        public event EventHandler<ConnectionEventArgs> ConnectionAdded;

        /// <summary>
        /// Raises the ConnectionAdded event.
        /// </summary>
        /// <param name="connection">The connection being added.</param>
        private void NotifyConnectionAdded(IConnection connection)
        {
            // Copying the delegate to a local means the null check and the call see the same
            // subscriber list.
            EventHandler<ConnectionEventArgs> sensorEvent = ConnectionAdded;

            if (sensorEvent != null)
            {
                // sensor event is within BindingOperations.EnableCollectionSynchronization
                // not thread safe and will thrown an exception if called from a different thread when
                // a sensor is added
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        // Handlers run on the UI dispatcher without blocking the caller, and an
                        // exception from a handler is swallowed so it does not reach the thread
                        // that added the connection.
                        sensorEvent(this, new ConnectionEventArgs(connection));
                    }
                    catch { }
                });
            }
        }

        public event EventHandler<ConnectionEventArgs> ConnectionRemoved;

        /// <summary>
        /// Raises the ConnectionRemoved event.
        /// </summary>
        /// <param name="connection">The connection being removed.</param>
        private void NotifyConnectionRemoved(IConnection connection)
        {
            EventHandler<ConnectionEventArgs> sensorEvent = ConnectionRemoved;

            if (sensorEvent != null)
            {
                // sensor event is within BindingOperations.EnableCollectionSynchronization
                // not thread safe and will thrown an exception if called from a different thread when
                // a sensor is added
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        sensorEvent(this, new ConnectionEventArgs(connection));
                    }
                    catch { }
                });
            }
        }

        private void ConnectionConfigChanged(object sender, EventArgs e)
        {
            // Any change to one connection's config rewrites the whole config file, once for each
            // change event.
            SaveConfig();
        }
        #endregion

        #region IFrameworkItem Members

        public void Load()
        {
            // LoadConfig fills the list first, so the loop below loads every connection read from
            // the file; a failing connection is traced and the loop goes on.
            LoadConfig();

            foreach (var item in connections)
            {
                try
                {
                    item.Load();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("Error in connection Load {0}. Error: {1}", item.Name, e.Message));
                }
			}

			// Created last, so its constructor picks up every loaded connection and then follows
			// later adds and removes through the events.
			this.connectionsGuidanceObject = new ConnectionServiceGuidanceObject(this);
		}

        public void OnLoaded()
		{
			foreach (var item in connections)
			{
				try
				{
					item.OnLoaded();
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("Error in connection OnLoaded {0}. Error: {1}", item.Name, e.Message));
				}
			}

            // The map view models are built only after each connection's OnLoaded has run.
            this.mapCollectionViewModel = new ConnectionsMapCollectionViewModel(this);
            this.map3DViewModel = new ConnectionsMap3DCollectionViewModel(this);
            this.map3DxViewModel = new ConnectionsMap3DxCollectionViewModel(this);

            // The text item is created only when the import was satisfied, which is why Unload
            // checks it for null.
            if(textItemService != null)
            {
                this.connectionServiceTextItem = new ConnectionServiceTextItem(this);
                textItemService.Add(new[] { this.connectionServiceTextItem });
            }
        }

		/// <summary>
		/// Must follow Load and OnLoaded, because it disposes the guidance object and view models
		/// they create.
		/// </summary>
		public void Unload()
		{
			this.mapCollectionViewModel.Dispose();
            this.connectionsGuidanceObject.Dispose();
            this.map3DViewModel.Dispose();
            this.map3DxViewModel.Dispose();

            if (this.connectionServiceTextItem != null)
            {
                this.textItemService.Remove(this.connectionServiceTextItem);
                this.connectionServiceTextItem.Cleanup();
            }

            foreach (var item in this.connections)
			{
				item.Unload();
			}
		}
            
		/// <summary>
		/// Called after Unload
		/// </summary>
		public void OnUnloaded()
		{
			// Iterates over a copy because DoRemove removes each item from the live list during
			// the loop.
			foreach (var item in connections.ToList())
			{
				item.OnUnloaded();
                DoRemove(item);
            }
		}

        public void LoadUI(IRibbon ribbon)
        {
            // The ribbon is kept so that connections added later through Add get their UI loaded
            // immediately.
            this.ribbon = ribbon;
            foreach (var item in connections.OfType<IHaveUI>())
            {
                item.LoadUI(ribbon);
            }
        }

        public void UnloadUI(IRibbon ribbon)
        {
            // Clearing the ribbon stops Add and Remove from loading or unloading UI after this
            // point.
            this.ribbon = null;
            foreach (var item in connections.OfType<IHaveUI>())
            {
                item.UnloadUI(ribbon);
            }
        }

        #endregion

        #region ILayoutItemFactory

        /// <summary>
        /// Asks each connection that is also a layout factory in turn and returns the first
        /// non-null item, or null when none of them handles the type and content id.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            foreach (var item in connections.OfType<ILayoutItemFactory>())
            {
                var layoutItem = item.CreateLayoutItem(type, contentId);
                if (layoutItem != null)
                {
                    return layoutItem;
                }
            }
            return null;
        }
        #endregion

        #region IConnectionService Members

        /// <summary>
        /// Adds a connection to the connection service
        /// </summary>
        /// <param name="connection">the connection to be added</param>
        public void Add(IConnection connection)
        {
            try
            {
                // Load and OnLoaded run before the connection joins the list; if either throws,
                // the connection is unloaded and the exception rethrown, so it is never added.
                connection.Load();
                connection.OnLoaded();
            }
            catch (Exception)
            {
                connection.Unload();
                connection.OnUnloaded();
                throw;
            }

            // DoAdd returns false when a connection with the same Id is already present, and then
            // no save and no UI load take place.
            if (DoAdd(connection))
            {
                this.SaveConfig();

                if (connection is IHaveUI connectionNeedsUI && ribbon != null)
                {
                    connectionNeedsUI.LoadUI(ribbon);
                }
            }
        }

        private bool DoAdd(IConnection connection)
        {
            // The duplicate check compares Id values only, so a different instance with an
            // existing Id is rejected.
            if (connections.Any(i => i.Id == connection.Id))
            {
                return false;
            }

            // Subscribing here makes later config edits on the connection trigger SaveConfig.
            connection.ConfigChanged += ConnectionConfigChanged;
            lock (padlock)
            {
                this.dataSource.AddChild(connection.DataSource);
                connections.Add(connection);
            }

            NotifyConnectionAdded(connection);
            return true;
        }

        /// <summary>
        /// Removes a connection to the connection service
        /// </summary>
        /// <param name="connection">the connection to be removed</param>
        public void Remove(IConnection connection)
        {
            // Unload, save and UI removal follow the removal from the list, so the saved file no
            // longer contains the connection.
            if(DoRemove(connection))
            {
                connection.Unload();
                connection.OnUnloaded();
                SaveConfig();
                if(connection is IHaveUI connectionNeedsUI && ribbon != null)
                {
                    connectionNeedsUI.UnloadUI(ribbon);
                }
            }
        }

        private bool DoRemove(IConnection connection)
        {
            // Unsubscribed first, so unloading the connection cannot trigger another save through
            // ConfigChanged.
            connection.ConfigChanged -= ConnectionConfigChanged;
            lock (padlock)
            {
                this.dataSource.RemoveChild(connection.DataSource);
                connections.Remove(connection);
            }

            // The factory is matched on the exact runtime type against its local or remote type;
            // when no factory matches, the connection is removed without being destroyed.
            var factory = this.ConnectionFactoryCollection.ConnectionFactories.FirstOrDefault(i => i.LocalType == connection.GetType() || i.RemoteType == connection.GetType());
            if (factory != null)
            {
                factory.DestroyConnection(connection);
            }

            // Listeners are told after the factory has destroyed the connection, and they still
            // get the same instance.
            NotifyConnectionRemoved(connection);
            return true;
        }

        #endregion
    }
}
