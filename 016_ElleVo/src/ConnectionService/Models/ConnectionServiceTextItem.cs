using ElleVo.BigTextView;
using ElleVo.BigTextView.Models;
using ElleVo.ConnectionService.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.ConnectionService.Models
{
    /// <summary>
    /// Class is used for display in the big text window
    /// </summary>
    internal class ConnectionServiceTextItem : TextItem
    {
        /// <summary>
        /// Connection service connected to this text item
        /// </summary>
        private readonly IConnectionService connectionService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionService">connection service that this text item displays</param>
        public ConnectionServiceTextItem(IConnectionService connectionService) : base(connectionService)
        {
            if (connectionService == null)
            {
                throw new ArgumentNullException();
            }

            this.connectionService = connectionService;

            // Takes the connections present now, then follows later changes through the events.
            foreach (var connection in connectionService.Connections)
            {
                AddConnection(connection);
            }

            connectionService.ConnectionAdded += OnConnectionAdded;
            connectionService.ConnectionRemoved += ConnectionRemoved;
        }

        /// <summary>
        /// Gets the children in sorted order.
        /// </summary>
        /// <returns>children in a sorted order</returns>
        public override IEnumerable<TextItem> SortedChildren
        {
            // Children are ordered by name for display. A new sequence is produced on each read.
            get
            {
                return Children.OrderBy(s => s.Name);
            }
        }

        /// <summary>
        /// Event handler for new connection added
        /// </summary>
        /// <param name="sender">connection service</param>
        /// <param name="e">connection added</param>
        private void OnConnectionAdded(object sender, ConnectionEventArgs e)
        {
            AddConnection(e.Connection);
        }

        /// <summary>
        /// Event handler for connection removed
        /// </summary>
        /// <param name="sender">connection service</param>
        /// <param name="e">connection removed</param>
        private void ConnectionRemoved(object sender, ConnectionEventArgs e)
        {
            RemoveConnection(e.Connection);
        }

        /// <summary>
        /// Adds a connection to the text item collection.
        /// </summary>
        /// <param name="connection">connection to be added</param>
        private void AddConnection(IConnection connection)
        {
            // Connections without a text item are ignored on add and on remove.
            if (connection?.TextItem == null)
            {
                return;
            }

            this.AddItem(connection.TextItem);
        }

        /// <summary>
        /// Removes a connection from the text item collection.
        /// </summary>
        /// <param name="connection">connection to be removed</param>
        private void RemoveConnection(IConnection connection)
        {
            if (connection?.TextItem == null)
            {
                return;
            }

            this.RemoveItem(connection.TextItem);
        }

        /// <summary>
        /// When the bit is unloaded, clean anything up here
        /// </summary>
        protected override void OnCleanup()
        {
            // The handlers are detached before the base cleanup so a disposed item gets no more
            // updates.
            connectionService.ConnectionAdded -= OnConnectionAdded;
            connectionService.ConnectionRemoved -= ConnectionRemoved;
            base.OnCleanup();
        }
    }
}
