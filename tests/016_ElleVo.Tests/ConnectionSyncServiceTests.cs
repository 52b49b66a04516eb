/*
 * Checks that ConnectionSyncService detaches its handlers from connections on Unload, using
 * RealProxy-based InterfaceFake objects for its interfaces. InterfaceFake records every call by
 * method name, keeps the handlers added to or removed from each event, and answers other calls
 * from a table keyed by method name, or with the return type's default value. The test raises the
 * service fake's ConnectionAdded event by hand, then inspects the handlers stored for the
 * connection fake's ConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.ConnectionService.NetworkServices;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using Xunit;

namespace ElleVo.ConnectionService.Tests
{
    /// <summary>
    /// Stand-in for an interface: keeps the handlers added to its events, returns what is given
    /// by member name (get_X for a property) and the default value otherwise.
    /// </summary>
    internal class InterfaceFake<T> : RealProxy
    {
        /// <summary>
        /// Keyed by the runtime method name, so a property getter is looked up as get_Name. Storing
        /// a function gives each call a freshly made result.
        /// </summary>
        private readonly Dictionary<string, Func<object>> returns;

        public InterfaceFake(Dictionary<string, Func<object>> returns = null) : base(typeof(T))
        {
            this.returns = returns ?? new Dictionary<string, Func<object>>();
            // GetTransparentProxy returns an object typed as T, and every call on it is routed to
            // Invoke.
            Object = (T)GetTransparentProxy();
        }

        public T Object { get; }
        /// <summary>
        /// Holds one combined delegate per event name.
        /// </summary>
        public Dictionary<string, Delegate> Events { get; } = new Dictionary<string, Delegate>();
        public List<string> Calls { get; } = new List<string>();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var name = call.MethodName;
            Calls.Add(name);
            object result = null;
            if (name.StartsWith("add_") || name.StartsWith("remove_"))
            {
                // Takes the text after the first underscore, so add_ConfigChanged and
                // remove_ConfigChanged share the key ConfigChanged.
                var key = name.Substring(name.IndexOf('_') + 1);
                // A missing key leaves handlers null, and Delegate.Combine with null returns the
                // added handler alone.
                Events.TryGetValue(key, out var handlers);
                // Delegate.Remove returns null once the last handler is gone, and the key stays
                // with a null value, which the final assertion relies on.
                Events[key] = name.StartsWith("add_") ? Delegate.Combine(handlers, (Delegate)call.Args[0]) : Delegate.Remove(handlers, (Delegate)call.Args[0]);
            }
            else if (returns.TryGetValue(name, out var value))
                result = value();
            else if (((MethodInfo)call.MethodBase).ReturnType is Type type && type.IsValueType && type != typeof(void))
                result = Activator.CreateInstance(type);
            // Reports a normal return with no out arguments and no exception.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    public class ConnectionSyncServiceTests
    {
        // A connection added after Load is let go on Unload: none of the service's handlers stays
        // on its ConfigChanged, so its changes no longer schedule syncs.
        [Fact]
        public void UnloadLetsGoOfAConnectionAddedAfterLoad()
        {
            var connections = new List<IConnection>();
            var connection = new InterfaceFake<IConnection>();
            // The same list is returned on every get, so the connection added after Load appears
            // in it.
            var connectionService = new InterfaceFake<IConnectionService>(new Dictionary<string, Func<object>> { ["get_Connections"] = () => connections });
            // Each get of JobRunner or PubSubClient builds a new fake.
            var controller = new InterfaceFake<IWebServiceController>(new Dictionary<string, Func<object>>
            {
                ["get_JobRunner"] = () => new InterfaceFake<IJobRunner>().Object,
                ["get_PubSubClient"] = () => new InterfaceFake<IPubSubClient>().Object
            });
            var sync = new ConnectionSyncService(connectionService.Object, controller.Object);

            sync.Load();
            connections.Add(connection.Object);
            ((EventHandler<ConnectionEventArgs>)connectionService.Events["ConnectionAdded"])(connectionService.Object, new ConnectionEventArgs(connection.Object));
            sync.Unload();
            sync.Cleanup();

            // Indexing the key directly would throw if no handler had ever been added, so this
            // also shows the service subscribed before detaching.
            Assert.Null(connection.Events["ConfigChanged"]);
        }
    }
}
