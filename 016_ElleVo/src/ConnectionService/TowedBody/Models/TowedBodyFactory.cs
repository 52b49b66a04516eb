using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    /// <summary>
    /// Class TowedBodyFactory.
    /// </summary>
    /// <seealso cref="ElleVo.ConnectionService.Interfaces.IConnectionFactory" />
    [Export(typeof(IConnectionFactory))]
    public class TowedBodyFactory : IConnectionFactory
    {
        /// <summary>
        /// Creates the local connection.
        /// </summary>
        /// <param name="defaultId">The default identifier.</param>
        /// <param name="defaultName">The default name.</param>
        /// <returns>IConnection.</returns>
        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            // defaultName is not used; the new body takes its name from its default Config.
            return new LocalTowedBody(defaultId);
        }

        /// <summary>
        /// Creates the connection.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>IConnection.</returns>
        public IConnection CreateConnection(XElement element)
        {
            // The Type attribute selects the concrete class; an unknown or missing type returns
            // null rather than throwing.
            var type = (string)element.Attribute("Type");

            if (type == LocalTowedBody.SerializationTypeName)
            {
                // The explicit Guid cast throws when Id is missing, so a stored connection must
                // always carry an Id.
                var towedBody = new LocalTowedBody((Guid)element.Element("Id"));
                towedBody.FromXElement(element);

                return towedBody;
            }

            if (type == "RemoteTowedBody")
            {
                var towedBody = new RemoteTowedBody((Guid)element.Element("Id"));
                towedBody.FromXElement(element);

                return towedBody;
            }

            return null;
        }

        /// <summary>
        /// Creates the remote connection.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>IConnection.</returns>
        public IConnection CreateRemoteConnection(XElement element)
        {
            var type = (string)element.Attribute("Type");

            // Local and remote stored bodies both load as remote, since a remote view is built
            // from either kind.
            if (type == LocalTowedBody.SerializationTypeName || type == "RemoteTowedBody")
            {
                RemoteTowedBody source = new RemoteTowedBody((Guid)element.Element("Id"));
                source.FromXElement(element);
                return source;
            }

            return null;
        }

        /// <summary>
        /// Destroys the connection.
        /// </summary>
        /// <param name="value">The value.</param>
        public void DestroyConnection(IConnection value)
        {
        }

        #region IConnectionFactory Properties
        /// <summary>
        /// Gets the type name.
        /// </summary>
        /// <value>The type name.</value>
        public string TypeName => "Towed Body";

        /// <summary>
        /// Gets the type description.
        /// </summary>
        /// <value>The type description.</value>
        public string TypeDescription => "Towed body";

        /// <summary>
        /// Gets the license group.
        /// </summary>
        /// <value>The license group.</value>
        public string LicenseGroup => string.Empty;

        /// <summary>
        /// Gets the type of the local.
        /// </summary>
        /// <value>The type of the local.</value>
        public Type LocalType => typeof(LocalTowedBody);

        /// <summary>
        /// Gets the type of the remote.
        /// </summary>
        /// <value>The type of the remote.</value>
        public Type RemoteType => typeof(RemoteTowedBody);
        #endregion
    }
}
