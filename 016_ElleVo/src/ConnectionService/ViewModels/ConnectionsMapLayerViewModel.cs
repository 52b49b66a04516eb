/*
 * Map layer view model on which each connection's factory draws its connection, and from which it
 * removes that connection when it leaves the service. Both actions go through the layer's
 * dispatcher with InvokeIfRequired at Background priority. The layer serializes under the same
 * name that ConnectionsMapCollectionViewModel uses to create it. Dispose unhooks the service
 * events before base disposal.
 */
namespace ElleVo.ConnectionService.ViewModels
{
    using System;
    using System.Windows.Threading;
    using System.Xml.Linq;

    using ElleVo.Common.Events;
    using ElleVo.Common.Extensions;
    using ElleVo.Maps;
    using ElleVo.Maps.ViewModels;
    using ElleVo.ConnectionService.Interfaces;

    internal class ConnectionsMapLayerViewModel : MapLayerViewModel
    {
        /// <summary>
        /// The same name is used both to create the layer in ConnectionsMapCollectionViewModel and
        /// as its XName.
        /// </summary>
        public const string SerializationName = "Connections";

        IConnectionService connectionService;
       
        public ConnectionsMapLayerViewModel(MapLayer mapLayer, IConnectionService connectionService) : base(mapLayer)
        {
            if (connectionService == null)
            {
                throw new ArgumentNullException();
            }

            // Events are hooked before the existing connections are drawn.
            ConnectionService = connectionService;

            foreach (var connection in connectionService.Connections)
            {
                AddConnectionEntity(connection);
            }
        }

        private IConnectionService ConnectionService
        {
            get { return connectionService; }
            set
            {
                if (connectionService != value)
                {
                    if (connectionService != null)
                    {
                        connectionService.ConnectionAdded -= OnConnectionAdded;
                        connectionService.ConnectionRemoved -= OnConnectionRemoved;
                    }

                    connectionService = value;

                    if (connectionService != null)
                    {
                        connectionService.ConnectionAdded += OnConnectionAdded;
                        connectionService.ConnectionRemoved += OnConnectionRemoved;

                    }
                }
            }
        }

        private void OnConnectionAdded(object sender, ConnectionEventArgs e)
        {
            AddConnectionEntity(e.Connection);
        }

        private void OnConnectionRemoved(object sender, ConnectionEventArgs e)
        {
            RemoveConnectionEntity(e.Connection);
        }

        /// <summary>
        /// Projection changes are ignored by this layer.
        /// </summary>
        protected override void OnProjectionChanged(object sender, EventArgs<int> e)
        {
        }

        private void AddConnectionEntity(IConnection connection)
        {
            // Drawing is delegated to the connection's factory and passes through
            // currentDispatcher at Background priority.
            currentDispatcher.InvokeIfRequired(() =>
            {
                 connection.ConnectionViewModelFactory.AddToMap(this);
            },
            priority: DispatcherPriority.Background);
        }

        private void RemoveConnectionEntity(IConnection connection)
        {
            currentDispatcher.InvokeIfRequired(() =>
            {
                // Removal is queued the same way as adding, so the two keep their order on the
                // dispatcher.
                connection.ConnectionViewModelFactory.RemoveFromMap(this);
            },
            priority: DispatcherPriority.Background);
        }

        public override XName XName
        {
            get
            {
                return SerializationName;
            }
        }

        public override void Dispose()
        {
            // The service events are unhooked before base disposal; connections already drawn are
            // not removed here.
            ConnectionService = null;

            base.Dispose();
        }
    }
}
