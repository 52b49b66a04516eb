/*
 * Registry contract keeping master and remote service factories as two separate sets, each exposed
 * as an enumerable and changed through its own register and unregister pair.
 */
using System.Collections.Generic;

namespace ElleVo.NetworkService.SerialTelemetry.Models {
	public interface ITelemetryServiceRegistrar {

		IEnumerable<IMasterServiceFactory> MasterServiceFactories { get; }

		IEnumerable<IRemoteServiceFactory> RemoteServiceFactories { get; }

		void RegisterMasterServiceFactory(IMasterServiceFactory factory);

		void UnregisterMasterServiceFactory(IMasterServiceFactory factory);

		void RegisterRemoteServiceFactory(IRemoteServiceFactory factory);

		void UnregisterRemoteServiceFactory(IRemoteServiceFactory factory);
	}
}
