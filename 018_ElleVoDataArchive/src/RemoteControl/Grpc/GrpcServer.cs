/*
 * Runs the station's gRPC server with all registered services on one port. A register or
 * unregister call rebuilds the server with the current set. When no services are left, no server
 * runs. A changed Port takes effect at the next restart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;

namespace ElleVo.RemoteControl
{
    /// <summary>
    /// The station's one gRPC server: modules register their services under a key type and the
    /// server is restarted with the whole set, since Grpc.Core takes services only before it starts.
    /// </summary>
    [Export(typeof(GrpcServer))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GrpcServer : IDisposable
    {
        public const int DefaultPort = 50051;

        /// <summary>
        /// One definition per key; registering an existing key replaces its definition.
        /// </summary>
        private readonly Dictionary<Type, ServerServiceDefinition> services = new Dictionary<Type, ServerServiceDefinition>();
        private Server server;

        public int Port { get; set; } = DefaultPort;

        public async Task RegisterServiceAsync(Type key, ServerServiceDefinition serviceDefinition)
        {
            services[key] = serviceDefinition;
            await RestartAsync();
        }

        public async Task UnRegisterServiceAsync(Type key)
        {
            // An unknown key causes no restart.
            if (services.Remove(key))
                await RestartAsync();
        }

        private async Task RestartAsync()
        {
            // The old server shuts down first, so the new one can bind the same port.
            if (server != null)
                await server.ShutdownAsync();
            server = null;
            if (!services.Any())
                return;
            var newServer = new Server { Ports = { new ServerPort("0.0.0.0", Port, ServerCredentials.Insecure) } };
            foreach (var definition in services.Values)
                newServer.Services.Add(definition);
            newServer.Start();
            // Stored only after Start succeeds, so a failed start leaves no server recorded.
            server = newServer;
        }

        public void Dispose()
        {
            // Blocks until shutdown completes.
            server?.ShutdownAsync().Wait();
            server = null;
        }
    }
}
