/*
 * Collects a coordinate-accepting child for each connection that can produce one, and keeps that
 * list in step with the connection service. The constructor takes the connections already present,
 * then subscribes to the add and remove events, which go through the same two helpers. A
 * dictionary keyed by connection lets removal find the child created for it. Dispose detaches both
 * handlers and empties the child list.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.ConnectionService.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    [Export(typeof(IAcceptCoordinates))]
    internal class AcceptMapCoordinates : IAcceptCoordinates, IDisposable
    {
        [ImportingConstructor]
        public AcceptMapCoordinates(IConnectionService connectionService)
        {
            ConnectionService = connectionService;

            children = new List<IAcceptCoordinates>();

            foreach (var connection in ConnectionService.Connections)
            {
                TryAddConnection(connection);
            }

            ConnectionService.ConnectionAdded += OnConnectionAdded;
            ConnectionService.ConnectionRemoved += OnConnectionRemoved;
        }

        private readonly List<IAcceptCoordinates> children;
        /// <summary>
        /// Maps each connection to the child it produced so removal can find it. Only connections
        /// whose factory returned a non-null child are entries, so removing any other connection
        /// finds nothing and changes nothing.
        /// </summary>
        private readonly Dictionary<IConnection, IAcceptCoordinates> acceptCoordinatesMap = new Dictionary<IConnection, IAcceptCoordinates>();

        public string DisplayName => "Connections";

        public IConnectionService ConnectionService { get; }

        public IReadOnlyList<IAcceptCoordinates> Children => children;

        private void OnConnectionAdded(object sender, ConnectionEventArgs e)
        {
            TryAddConnection(e.Connection);
        }

        private void OnConnectionRemoved(object sender, ConnectionEventArgs e)
        {
            TryRemoveConnection(e.Connection);
        }

        private void TryAddConnection(IConnection connection)
        {
            // Connections that are not factories, or whose factory returns null, are skipped. The
            // dictionary entry is added before the list entry: adding the same connection twice
            // throws at the dictionary, before the list is touched, so the two stay matched.
            if (!(connection is IAcceptCoordinatesFactory factory))
            {
                return;
            }

            IAcceptCoordinates acceptCoordinates = factory.CreateAcceptCoordinates();

            if (acceptCoordinates == null)
            {
                return;
            }

            acceptCoordinatesMap.Add(connection, acceptCoordinates);
            children.Add(acceptCoordinates);
        }

        private void TryRemoveConnection(IConnection connection)
        {
            if (acceptCoordinatesMap.TryGetValue(connection, out IAcceptCoordinates existing))
            {
                children.Remove(existing);
                acceptCoordinatesMap.Remove(connection);
            }
        }

        public bool CanProcess(Projected2D coordinate)
        {
            return false;
        }

        public void Process(Projected2D coordinate)
        {
            throw new NotImplementedException();
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            return false;
        }

        public void Process(IList<Projected2D> coordinates)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            ConnectionService.ConnectionAdded -= OnConnectionAdded;
            ConnectionService.ConnectionRemoved -= OnConnectionRemoved;

            children.Clear();
        }
    }
}
