/*
 * Builds connections from XML by asking each factory that MEF supplies through ImportMany, in the
 * order the enumerable yields them, and returning the first non-null result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.Models
{
  [Export(typeof(IConnectionFactoryCollection))]
  internal class ConnectionFactoryCollection : IConnectionFactoryCollection
  {
    /// <summary>
    /// For an element no factory accepts, CreateConnection throws an ArgumentException.
    /// </summary>
    public IConnection CreateConnection(XElement element)
    {
      foreach (IConnectionFactory connectionFactory in connectionFactories)
      {
        IConnection connection = connectionFactory.CreateConnection(element);
        if (connection != null)
          return connection;
      }

      // Should never get here.
      throw new ArgumentException();
    }

    /// <summary>
    /// Unlike CreateConnection, this lookup returns null when every factory declines the element.
    /// </summary>
    public IConnection CreateRemoteConnection(XElement element)
    {
      foreach (IConnectionFactory connectionFactory in connectionFactories)
      {
        IConnection connection = connectionFactory.CreateRemoteConnection(element);
        if (connection != null)
          return connection;
      }

      // AddItem in ConnectionSyncService treats this null as a signal to skip the shared item.
      return null;
    }

    public IEnumerable<IConnectionFactory> ConnectionFactories
    {
      get => connectionFactories;
    }

    #region private fields

    [ImportMany]
    private IEnumerable<IConnectionFactory> connectionFactories;

    #endregion
  }
}
