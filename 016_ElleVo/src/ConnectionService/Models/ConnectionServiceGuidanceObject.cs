using System;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using Caliburn.Micro;

namespace ElleVo.ConnectionService.Models
{
    /// <summary>
    /// Guidance object representing the collection of connections
    /// </summary>
    internal class ConnectionServiceGuidanceObject : GuidanceObject
    {
        /// <summary>
        /// Connection service connected to this guidance object
        /// </summary>
        private readonly IConnectionService connectionService;

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="connectionService">connection service to be represented</param>
        public ConnectionServiceGuidanceObject(IConnectionService connectionService) : base(connectionService)
        {
            // Passed to the base constructor before this null check runs.
            if(connectionService == null)
            {
                throw new ArgumentNullException();
            }

            this.connectionService = connectionService;

            // Existing connections are taken first, then later changes follow through the events,
            // so one added in between could be missed or seen twice.
            foreach (var connection in connectionService.Connections)
            {
                AddConnection(connection);
            }

            connectionService.ConnectionAdded += OnConnectionAdded;
            connectionService.ConnectionRemoved += ConnectionRemoved;

            // Registers itself with the global guidance service; OnDispose removes it again.
            IoC.Get<IGuidanceObjectService>().AddItem(this);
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
        /// Adds a connection to the guidance object collection.
        /// </summary>
        /// <param name="connection">the connection that has been added</param>
        private void AddConnection(IConnection connection)
        {
            // Connections with no guidance object are skipped both when adding and when removing.
            if(connection?.GuidanceObject == null)
            {
                return;
            }

            this.AddChild(connection.GuidanceObject);
        }

        /// <summary>
        /// Removes a connection from the guidance object collection.
        /// </summary>
        /// <param name="connection">the connection that has been removed</param>
        private void RemoveConnection(IConnection connection)
        {
            if (connection?.GuidanceObject == null)
            {
                return;
            }

            this.RemoveChild(connection.GuidanceObject);
        }

        /// <summary>
        /// Make this guidance object cleanup
        /// </summary>
        protected override void OnDispose()
        {
            // Unregisters and unsubscribes before the base cleanup, so no event reaches a disposed
            // object.
            IoC.Get<IGuidanceObjectService>().RemoveItem(this);

            connectionService.ConnectionAdded -= OnConnectionAdded;
            connectionService.ConnectionRemoved -= ConnectionRemoved;

            base.OnDispose();
        }
    }
}
