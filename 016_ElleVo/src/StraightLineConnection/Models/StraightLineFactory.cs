using ElleVo.ConnectionService.Interfaces;
using ElleVo.NavViewCore.Guidance;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.StraightLineConnection.Models
{
    /// <summary>
    /// Builds a StraightLine connection.
    /// </summary>
    [Export(typeof(IConnectionFactory))]
    public class StraightLineFactory : IConnectionFactory
    {
        private readonly IGuidanceObjectService guidanceObjectService;

        /// <summary>
        /// StraightLineFactory constructor
        /// </summary>
        /// <param name="guidanceObjectService"></param>
        [ImportingConstructor]
        public StraightLineFactory(IGuidanceObjectService guidanceObjectService)
        {
            this.guidanceObjectService = guidanceObjectService;
        }

        /// <summary>
        ///     Builds a connection described by the defaultId and defaultName.  This constructs
        ///     a connection with configuration.
        /// </summary>
        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            var straightLine = new LocalStraightLine(defaultId, guidanceObjectService);
            // A blank or whitespace name keeps whatever name the new connection was given by
            // default.
            if (!string.IsNullOrWhiteSpace(defaultName))
                straightLine.Config.Name = defaultName;
            return straightLine;
        }

        /// <summary>
        ///     Builds a connection described by the element.  This constructs a connection
        ///     configuration and initializes the configuration object.
        /// </summary>
        public IConnection CreateConnection(XElement element)
        {
            // A missing Type attribute gives null, which falls through to the default and returns
            // null.
            var type = (string)element.Attribute("Type");
            switch (type)
            {
                case "LocalStraightLine":
                    // The explicit Guid cast throws if the Id attribute is absent or not a valid
                    // Guid.
                    var localLine = new LocalStraightLine((Guid)element.Attribute("Id"), guidanceObjectService);
                    localLine.FromXElement(element);
                    return localLine;

                case "RemoteStraightLine":
                    var remoteLine = new RemoteStraightLine((Guid)element.Attribute("Id"), guidanceObjectService);
                    remoteLine.FromXElement(element);
                    return remoteLine;

                default:
                    return null;
            }
        }

        /// <summary>
        ///     Builds a proxy and links to the existing configuration.  A proxy
        ///     does not construct a configuration and uses the existing configuration.
        /// </summary>
        public IConnection CreateRemoteConnection(XElement element)
        {
            // Both stored types become proxies here: a remote view always links to the owner's
            // configuration rather than owning one.
            var type = (string)element.Attribute("Type");
            switch (type)
            {
                case "LocalStraightLine":
                case "RemoteStraightLine":
                    var remoteLine = new RemoteStraightLine((Guid)element.Attribute("Id"), guidanceObjectService);
                    remoteLine.FromXElement(element);
                    return remoteLine;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Destroys the previously constructed connection.
        /// </summary>
        public void DestroyConnection(IConnection value)
        {
        }

        /// <summary>
        /// The type name used when configuring a connection.
        /// </summary>
        public string TypeName => "Straight Line";

        /// <summary>
        /// The type name description when configuring a connection.
        /// </summary>
        public string TypeDescription => "Straight line connection two dynamic objects";

        /// <summary>
        /// The license group required to use the connection.
        /// </summary>
        public string LicenseGroup => string.Empty;

        /// <summary>
        /// The local connection type created by the factory.
        /// </summary>
        public Type LocalType => typeof(LocalStraightLine);

        /// <summary>
        /// The remote connection type crated by the factory.
        /// </summary>
        public Type RemoteType => typeof(RemoteStraightLine);
    }
}
