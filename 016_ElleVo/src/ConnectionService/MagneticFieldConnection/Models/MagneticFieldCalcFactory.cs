using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework.Services;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    /// <summary>
    /// MEF exports this as one IConnectionFactory; each connection it builds is registered in the
    /// runtime registry as an ITelvalorCaptureControl and must be removed through DestroyConnection.
    /// </summary>
    [Export(typeof(IConnectionFactory))]
    public class MagneticFieldCalcFactory : IConnectionFactory
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly IRuntimeRegistry _runtimeRegistry;

        [ImportingConstructor]
        public MagneticFieldCalcFactory(ILoggerFactory loggerFactory, IRuntimeRegistry runtimeRegistry)
        {
            _loggerFactory = loggerFactory;
            _runtimeRegistry = runtimeRegistry;
        }

        /// <summary>
        /// Gets the display name of the connection type
        /// </summary>
        public string TypeName => "Magnetic Field";

        /// <summary>
        /// Gets the display description of the connection type
        /// </summary>
        public string TypeDescription => "Magnetic field visualization";

        /// <summary>
        /// Gets the license group for the connection type.
        /// </summary>
        public string LicenseGroup => string.Empty;

        /// <summary>
        /// Gets the underlying type for local instances
        /// </summary>
        public Type LocalType => typeof(LocalMagneticFieldConnection);

        /// <summary>
        /// Gets the underlying type for remote instances
        /// </summary>
        public Type RemoteType => typeof(RemoteMagneticFieldConnection);

        /// <summary>
        /// Create a new local instance of the device connection.
        /// </summary>
        /// <param name="defaultId">Default Id.</param>
        /// <param name="defaultName">Default name. Not used default name is specified in config.</param>
        /// <returns></returns>
        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            // The config takes the default id and name, so a null or blank defaultName leaves the
            // config name as whatever was passed.
            var config = new MagneticFieldCalculationConfig
            {
                Id = defaultId,
                Name = defaultName
            };

            var connection = new LocalMagneticFieldConnection(config, _loggerFactory);
            // Reapplies the name only when it has visible text; a blank name is not written again
            // after construction.
            if (!string.IsNullOrWhiteSpace(defaultName))
            {
                connection.Config.Name = defaultName;
            }
            // Registers the new connection as a capture control so other parts can drive it;
            // DestroyConnection undoes this.
            _runtimeRegistry.AddInstance<ITelvalorCaptureControl>(connection);
            return connection;
        }

        /// <summary>
        /// Create a new instance of the connection from a serialized type.
        /// </summary>
        /// <param name="element">Serialized XML Element</param>
        /// <returns></returns>
        public IConnection CreateConnection(XElement element)
        {
            // The "Type" attribute is the one written by ToXElement from GetSerializationTypeName,
            // so these names must stay in step with that method.
            var type = (string)element.Attribute("Type");
            switch (type)
            {
                // A missing or unknown Type attribute falls through to the default case and yields
                // null rather than an exception.
                case "LocalMagneticFieldConnection":
                    var connectionLocal = new LocalMagneticFieldConnection(MagneticFieldCalculationConfig.Create(element), _loggerFactory);
                    _runtimeRegistry.AddInstance<ITelvalorCaptureControl>(connectionLocal);
                    return connectionLocal;
                case "RemoteMagneticFieldConnection":
                    var connectionRemote = new RemoteMagneticFieldConnection(MagneticFieldCalculationConfig.Create(element), _loggerFactory);
                    _runtimeRegistry.AddInstance<ITelvalorCaptureControl>(connectionRemote);
                    return connectionRemote;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Create a new client (remote) instance of the connection from a serialized type.
        /// </summary>
        /// <param name="element">Serialized XML Element</param>
        /// <returns></returns>
        public IConnection CreateRemoteConnection(XElement element)
        {
            // On a client both local and remote serialized types become remote connections, so a
            // saved local connection is mirrored rather than run here.
            var type = (string)element.Attribute("Type");
            if (type == "LocalMagneticFieldConnection" || type == "RemoteMagneticFieldConnection")
            {
                var connectionRemote = new RemoteMagneticFieldConnection(MagneticFieldCalculationConfig.Create(element), _loggerFactory);
                _runtimeRegistry.AddInstance<ITelvalorCaptureControl>(connectionRemote);
                return connectionRemote;
            }

            return null;
        }

        /// <summary>
        /// Tears down the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void DestroyConnection(IConnection value)
        {
            // Remove singleton services from the engine.
            if (value is ITelvalorCaptureControl telvalorCaptureControl)
            {
                // Only connections that implement ITelvalorCaptureControl were registered, so only
                // those are removed; any other value is ignored.
                _runtimeRegistry.RemoveInstance<ITelvalorCaptureControl>(telvalorCaptureControl);
            }
        }
    }
}
