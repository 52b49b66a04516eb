/*
 * Mirrors the connection service's connections on one 3DX map. The constructor adds a group layer
 * named after the service, and each connection's factory builds an updateable map item inside that
 * layer, stored under its connection. The service's add and remove events create or dispose these
 * items. Every value published by the map's observable triggers Update across all items. Dispose
 * releases the items, unhooks the service events and ends the map subscription.
 */
namespace ElleVo.ConnectionService.ViewModels
{
    using ElleVo.Common.Interfaces;
    using ElleVo.ConnectionService.Interfaces;
    using ElleVo.Maps3DX;
    using ElleVo.Maps3DX.MapLayers;
    using ElleVo.Maps3DX.ViewModels;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using ElleVo.Modules.Ribbon.Models;

    internal class Connections3DxMap3DxItem : IUpdateable3DxMapItem, IDisposable,  IObserver<bool>, IHavePriority
    {
        private IDisposable subscription;
        GroupLayer connectionsLayer;

        IConnectionService connectionService;
        /// <summary>
        /// Only connections whose factory returned an item have an entry here.
        /// </summary>
        Dictionary<IConnection, IUpdateable3DxMapItem> vmItems;

        public Connections3DxMap3DxItem(MapControlModel map3D, IConnectionService connectionService)
        {
            this.Map3D = map3D;
            this.vmItems = new Dictionary<IConnection, IUpdateable3DxMapItem>();

            // A null service name becomes an empty layer name.
            connectionsLayer = 
                map3D.AddLayer(connectionService.Id, connectionService.Name ?? "");

            // Events are hooked before the initial load, so connections added from then on are
            // also picked up.
            ConnectionService = connectionService;

            LoadConnections();

            // The map subscription comes last, so updates start only once the items are loaded.
            this.subscription = map3D.Subscribe(this);

            Trace.WriteLine("Loaded Connections map3dx");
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

        public MapControlModel Map3D { get; private set; }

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
                    var vm = connection.ConnectionViewModelFactory.CreateMap3DxLayer(connectionsLayer);
                    if (vm != null)
                    {
                        // Dictionary.Add throws for a connection that already has an item; the
                        // exception is traced and the first item is kept.
                        vmItems.Add(connection, vm);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Failed to load connection 3dx map for " + connection.Name + ex.Message);
                }
            }
        }

        private void RemoveConnection(IConnection connection)
        {
            IUpdateable3DxMapItem conntectionTuple;

            // Connections without an item are ignored.
            if (!vmItems.TryGetValue(connection, out conntectionTuple))
                return;
                
            try
            {
                conntectionTuple.Dispose();
                // If Dispose throws, the entry stays in the dictionary.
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
            // This walks the service's current list, so only items for connections still in the
            // service are disposed.
            UnloadConnections();

            ConnectionService = null;

            this.subscription.Dispose();
        }

        public void Update()
        {
            try
            {
                // One item that throws ends this pass for all items after it.
                foreach (var item in this.vmItems.Values)
                {
                    item.Update();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error updating Connections map Item: " + ex);
            }
        }

        public void OnNext(bool value)
        {
            // The published value is ignored, and any notification refreshes every item.
            Update();
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        public int Priority
        {
            get
            {
                return 1;
            }
        }
    }
}
