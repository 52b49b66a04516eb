/*
 * Exported registry of telemetry service factories, kept in two separate lists for master and
 * remote services. Callers register and unregister factories and read the current sets back
 * through the enumerable properties. Nothing here creates or uses services from the factories.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.NetworkService.SerialTelemetry.Models
{
    [Export(typeof(ITelemetryServiceRegistrar))]
    class TelemetryServiceRegistrar : ITelemetryServiceRegistrar
    {
        /// <summary>
        /// Both lists keep registration order and accept duplicates. Remove drops only the first
        /// matching entry and does nothing for a factory that was never registered.
        /// </summary>
        private readonly List<IMasterServiceFactory> masterServiceFactories;
        private readonly List<IRemoteServiceFactory> remoteServiceFactories;

        public TelemetryServiceRegistrar() 
        {
            masterServiceFactories = new List<IMasterServiceFactory>();
            remoteServiceFactories = new List<IRemoteServiceFactory>();
        }

        /// <summary>
        /// These properties expose the live lists, so a registration or removal made while a caller
        /// is enumerating makes that enumeration throw.
        /// </summary>
        public IEnumerable<IMasterServiceFactory> MasterServiceFactories => masterServiceFactories;

        public IEnumerable<IRemoteServiceFactory> RemoteServiceFactories => remoteServiceFactories;

        public void RegisterMasterServiceFactory(IMasterServiceFactory factory)
        {
            masterServiceFactories.Add(factory);
        }

        public void UnregisterMasterServiceFactory(IMasterServiceFactory factory)
        {
            masterServiceFactories.Remove(factory);        
        }

        public void RegisterRemoteServiceFactory(IRemoteServiceFactory factory)
        {
            remoteServiceFactories.Add(factory);
        }

        public void UnregisterRemoteServiceFactory(IRemoteServiceFactory factory)
        {
            remoteServiceFactories.Remove(factory);
        }
    }
}
