using System;
using System.Linq;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;
using System.Windows;
using System.Collections.Generic;
using ElleVo.NavViewCore.Observations;
using ElleVo.ConnectionService.ViewModels;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.ConnectionService.LocalizedResources;
using ElleVo.Modules.Ribbon;

namespace ElleVo.ConnectionService.Models
{
    /// <summary>
    /// Tree view to show configured connections
    /// </summary>
    internal class ConfigureConnectionsExplorerItem : ExplorerItem
    {
        /// <summary>
        /// connection service to be configured
        /// </summary>
        private IConnectionService connectionService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionService">connection service to be configured</param>
        public ConfigureConnectionsExplorerItem(IConnectionService connectionService) : base(Strings.Connections, () => new ConfigureConnectionsViewModel(connectionService))
        {
            // Going through the property fills the children and subscribes to the events.
            this.ConnectionService = connectionService;
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Satellite);
        }

        /// <summary>
        /// Gets or sets the config tree item connection service. Set to null to release.
        /// </summary>
        public IConnectionService ConnectionService
        {
            get
            {
                return connectionService;
            }
            // Switching services unhooks the old one and disposes its children before the new
            // service's connections are added. Setting the same instance does nothing, and null
            // only releases.
            set
            {
                if (connectionService != value)
                {
                    if (connectionService != null)
                    {
                        connectionService.ConnectionAdded -= OnConnectionAdded;
                        connectionService.ConnectionRemoved -= OnConnectionRemoved;
                        ClearAllConnections();
                    }
                    connectionService = value;
                    if (connectionService != null)
                    {
                        foreach (var connection in connectionService.Connections)
                        {
                            AddConnection(connection);
                        }

                        connectionService.ConnectionAdded += OnConnectionAdded;
                        connectionService.ConnectionRemoved += OnConnectionRemoved;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all connection agents.
        /// </summary>
        private void ClearAllConnections()
        {
            // Children are deselected before disposal so that no disposed item stays selected.
            foreach (var child in Children)
            {
                if (child.IsSelected)
                    child.IsSelected = false;

                child.Dispose();
            }
            Children.Clear();
        }

        /// <summary>
        /// Adds an connection to the config tree view item.
        /// </summary>
        /// <param name="connection">the connection to be added</param>
        private void AddConnection(IConnection connection)
        {
            this.Add(new ConfigureConnectionExplorerItem(connection));
        }

        /// <summary>
        /// Removes and disposes an connection from the config tree view item.
        /// </summary>
        /// <param name="connection">the connection to be removed</param>
        private void RemoveConnection(IConnection connection)
        {
            // Matches by reference, so only the explorer item built for this exact connection
            // instance is removed. A connection with no item is ignored.
            var agents = Children.Where(s => s is ConfigureConnectionExplorerItem);
            if (agents.Count() > 0)
            {
                var agent = agents.Where(s => ((s as ConfigureConnectionExplorerItem).Connection == connection)).FirstOrDefault();
                if (agent != null)
                {
                    agent.Dispose();
                    Children.Remove(agent);
                }
            }
        }

        /// <summary>
        /// Event handler for a new connection being added to the connection service
        /// </summary>
        /// <param name="sender">connection service</param>
        /// <param name="e">connection that was added</param>
        private void OnConnectionAdded(object sender, ConnectionEventArgs e)
        {
            AddConnection(e.Connection);
        }

        /// <summary>
        /// Event handler for when a new connection is removed from the connection service
        /// </summary>
        /// <param name="sender">connection service</param>
        /// <param name="e">connection that has been removed</param>
        private void OnConnectionRemoved(object sender, ConnectionEventArgs e)
        {
            RemoveConnection(e.Connection);
        }

        /// <summary>
        /// Setting the service to null unsubscribes and disposes the children before the base
        /// cleanup.
        /// </summary>
        public override void Dispose()
        {
            this.ConnectionService = null;
            base.Dispose();
        }
    }
}
