using Microsoft.Extensions.Logging;
using System;
using System.Xml.Linq;
using ElleVo.ConnectionService.Interfaces;

namespace ElleVo.ConnectionService.Environmental.Models
{
    /// <summary>
    /// Factory for environmental models.
    /// </summary>
    /// <seealso cref="IConnectionFactory" />
    [System.ComponentModel.Composition.Export(typeof(IConnectionFactory))]
    public class EnvironmentalFactory : IConnectionFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentalFactory" /> class.
        /// </summary>
        /// <param name="loggerFactory">An instance of a logger factory.</param>
        [System.ComponentModel.Composition.ImportingConstructor]
        public EnvironmentalFactory(ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
        }

        private readonly ILoggerFactory loggerFactory;

        /// <summary>
        /// Create a local connection with the specified ID and name.
        /// </summary>
        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            return new LocalEnvironmental(defaultId, loggerFactory.CreateLogger<LocalEnvironmental>());
        }

        /// <summary>
        /// Create a connection based on the specified XML configuration element.
        /// </summary>
        /// <param name="element">The configuration XML element.</param>
        /// <returns>A connection instance.</returns>
        public IConnection CreateConnection(XElement element)
        {
            // Get the type of connection
            var typeStr = (string)element.Attribute("Type");

            // The type string is matched exactly against each connection's serialization name. An
            // unknown or missing Type returns null.
            if (typeStr == LocalEnvironmental.SerializationTypeName)
            {
                // The Id element is required here. If it is missing, the Guid cast throws before
                // FromXElement runs.
                var local = new LocalEnvironmental((Guid)element.Element("Id"), loggerFactory.CreateLogger<LocalEnvironmental>());
                local.FromXElement(element);
                return local;
            }

            if (typeStr == RemoteEnvironmental.SerializationTypeName)
            {
                var remote = new RemoteEnvironmental((Guid)element.Element("Id"), loggerFactory.CreateLogger<RemoteEnvironmental>());
                remote.FromXElement(element);
                return remote;
            }

            return null;
        }

        /// <summary>
        /// Create a remote connection based on the specified XML configuration element.
        /// This creates a remote connection only without a local counterpart.
        /// </summary>
        /// <param name="element">The configuration XML element.</param>
        /// <returns>A connection instance.</returns>
        public IConnection CreateRemoteConnection(XElement element)
        {
            var typeStr = (string)element.Attribute("Type");
            // Both local and remote XML become a RemoteEnvironmental here, so a locally saved
            // source can be mirrored as remote.
            if (typeStr is LocalEnvironmental.SerializationTypeName or RemoteEnvironmental.SerializationTypeName)
            {
                var remote = new RemoteEnvironmental((Guid)element.Element("Id"), loggerFactory.CreateLogger<RemoteEnvironmental>());
                remote.FromXElement(element);
                return remote;
            }
            return null;
        }

        /// <summary>
        /// Destroy a connection.
        /// </summary>
        /// <param name="value">The value.</param>
        public void DestroyConnection(IConnection value)
        {
        }

        /// <summary>
        /// Gets the name of the type of connections that this factory produces.
        /// </summary>
        public string TypeName => "True Wind";

        /// <summary>
        /// Gets a description of the type of connecitons that this factory produces.
        /// </summary>
        public string TypeDescription => "Rotate relative wind to true north";

        /// <summary>
        /// Identifies the license group used to activate factory.
        /// </summary>
        public string LicenseGroup => string.Empty;

        /// <summary>
        /// Gets the type of the local connection.
        /// </summary>
        public Type LocalType => typeof(LocalEnvironmental);

        /// <summary>
        /// Gets the type of the remote connection.
        /// </summary>
        public Type RemoteType => typeof(RemoteEnvironmental);
    }
}
