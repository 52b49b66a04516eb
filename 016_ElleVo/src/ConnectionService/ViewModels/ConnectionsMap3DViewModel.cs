/*
 * For one 3D map, creates a "Connections" layer and gives each connection its own level inside it.
 * Each level is kept together with the disposable that the connection's factory builds on it. The
 * service's add and remove events create or tear down these pairs. Dispose tears down the pairs
 * for connections still in the service and unhooks the events.
 */
namespace ElleVo.ConnectionService.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using ElleVo.ConnectionService.Interfaces;
    using ElleVo.Maps3D.Lib3D.Controls;
    using ElleVo.Maps3D.Models;

    internal class ConnectionsMap3DViewModel : IDisposable
    {
        LayerControl connectionsLayer;
        IConnectionService connectionService;
        /// <summary>
        /// The level and the factory's disposable are kept together, because removal needs both.
        /// </summary>
        Dictionary<IConnection, Tuple<LayerControl, IDisposable>> vmItems;

        public ConnectionsMap3DViewModel(Map3D map3D, IConnectionService connectionService)
        {
            this.Map3D = map3D;
            this.vmItems = new Dictionary<IConnection, Tuple<LayerControl, IDisposable>>();

            connectionsLayer = Map3D.CreateLayer("Connections");

            // Events are hooked before the initial load, so later additions are also handled.
            ConnectionService = connectionService;

            LoadConnections();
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

        public Map3D Map3D { get; private set; }

        void LoadConnections()
        {
            foreach (var connection in connectionService.Connections)
            {
                LoadConnection(connection);
            }
        }

        void UnloadConnections()
        {
            foreach (var connection in connectionService.Connections)
            {
                RemoveConnection(connection);
            }
        }

        private void LoadConnection(IConnection connection)
        {
            if (connectionsLayer != null)
            {
                try
                {
                    // Each connection gets a level named after it in the shared layer.
                    var layer = connectionsLayer.AddLevel(connection.Name, false, false);
                    var vm = connection.ConnectionViewModelFactory.CreateMap3DLayer(layer);
                    if (vm != null)
                    {
                        vmItems.Add(connection, Tuple.Create(layer, vm));
                    }
                }
                catch
                {
                }
            }
        }

        private void RemoveConnection(IConnection connection)
        {
            Tuple<LayerControl, IDisposable> conntectionTuple;

            if (!vmItems.TryGetValue(connection, out conntectionTuple))
                return;

            try
            {
                // The level is taken off the layer before the factory's object is disposed. The
                // dictionary entry is dropped only if both steps succeed.
                connectionsLayer.RemoveEntity(conntectionTuple.Item1);
                conntectionTuple.Item2.Dispose();
                vmItems.Remove(connection);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private void OnConnectionRemoved(object sender, ConnectionEventArgs e)
        {
            RemoveConnection(e.Connection);
        }

        private void OnConnectionAdded(object sender, ConnectionEventArgs e)
        {
            LoadConnection(e.Connection);
        }

        public void Dispose()
        {
            // Only connections still listed by the service are torn down, and the service events
            // are unhooked afterwards.
            UnloadConnections();

            ConnectionService = null;
        }
    }
}
