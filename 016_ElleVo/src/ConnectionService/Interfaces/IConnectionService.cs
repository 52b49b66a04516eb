/*
 * Service holding the set of connections. It exposes the factory collection and events for added
 * and removed connections, and SaveConfig takes an optional file path.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using System;
using System.Collections.Generic;

namespace ElleVo.ConnectionService.Interfaces
{
    public interface IConnectionService : IUniqueName, ILoadable, ILayoutItemFactory, IHaveUI
    {
        IEnumerable<IConnection> Connections { get; }
        IConnectionFactoryCollection ConnectionFactoryCollection { get; }

        event EventHandler<ConnectionEventArgs> ConnectionAdded;
        event EventHandler<ConnectionEventArgs> ConnectionRemoved;

        void Add(IConnection connection);
        void Remove(IConnection connection);

        void SaveConfig(string filePath = null);
    }
}
