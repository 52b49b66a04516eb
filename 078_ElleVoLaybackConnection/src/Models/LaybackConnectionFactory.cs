namespace ElleVo.LaybackConnection.Models
{
    using System;
    using System.ComponentModel.Composition;
    using System.Xml.Linq;

    using global::ElleVo.ConnectionService.Interfaces;

    /// <summary>
    ///  A factory for creating LaybackConnection objects
    /// </summary>
    [Export(typeof(IConnectionFactory))]
    public class LaybackConnectionFactory : IConnectionFactory
    {
        /// <summary>
        /// Creates the local connection.
        /// </summary>
        /// <param name="defaultId">Default id.</param>
        /// <param name="defaultName">Default name.</param>
        /// <returns></returns>
        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            // The id is always kept. The name is only overwritten when the given name has
            // non-whitespace text, otherwise LocalLayback's own name stays.
            var result = new LocalLayback(defaultId);
            if (!string.IsNullOrWhiteSpace(defaultName))
            {
                result.Name = defaultName;
            }

            return result;
        }

        /// <summary>
        /// Creates the connection.
        /// </summary>
        /// <param name="element">The XElement containing connection information.</param>
        /// <returns></returns>
        public IConnection CreateConnection(XElement element)
        {
            Layback result;
            // A missing Type attribute gives null, which falls to the default case, so the caller
            // gets null instead of an exception.
            var type = (string)element.Attribute("Type");
            switch (type)
            {
                case "LocalLaybackConnection":
                    // The explicit Guid cast throws when the Id attribute is missing or is not a
                    // valid Guid.
                    result = new LocalLayback((Guid)element.Attribute("Id"));
                    break;

                case "RemoteLaybackConnection":
                    result = new RemoteLayback((Guid)element.Attribute("Id"));
                    break;

                default:
                    return null;
            }

            // The connection is built with its id first and then filled from the same element, so
            // FromXElement never has to supply the id.
            result.FromXElement(element);
            return result;
        }

        /// <summary>
        /// Creates the remote connection.
        /// </summary>
        /// <param name="element">The XElement containing connection information.</param>
        /// <returns></returns>
        public IConnection CreateRemoteConnection(XElement element)
        {
            var type = (string)element.Attribute("Type");
            // Both stored local and remote layback types are opened as RemoteLayback, so the
            // remote side always gets the remote implementation.
            if (type == "LocalLaybackConnection" || type == "RemoteLaybackConnection")
            {
                var result = new RemoteLayback((Guid)element.Attribute("Id"));
                result.FromXElement(element);
                return result;
            }

            // Null tells the caller that this factory does not handle the element's type.
            return null;
        }

        /// <summary>
        /// Destroys the connection.
        /// </summary>
        /// <param name="value">The value.</param>
        public void DestroyConnection(IConnection value)
        {
        }

        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        /// <value>
        /// The name of the type.
        /// </value>
        public string TypeName
        {
            get
            {
                return "Layback";
            }
        }

        /// <summary>
        /// Gets the type description.
        /// </summary>
        /// <value>
        /// The type description.
        /// </value>
        public string TypeDescription
        {
            get
            {
                return "Layback positioning";
            }
        }

        /// <summary>
        /// Gets the license group.
        /// </summary>
        /// <value>
        /// The license group.
        /// </value>
        public string LicenseGroup
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the type of the local.
        /// </summary>
        /// <value>
        /// The type of the local.
        /// </value>
        public Type LocalType
        {
            get
            {
                return typeof(LocalLayback);
            }
        }

        /// <summary>
        /// Gets the type of the remote.
        /// </summary>
        /// <value>
        /// The type of the remote.
        /// </value>
        public Type RemoteType
        {
            get
            {
                return typeof(RemoteLayback);
            }
        }
    }
}
