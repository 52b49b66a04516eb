/*
 * Creates articulated frame connections and is exported through MEF as an IConnectionFactory.
 * Saved XML picks the subclass from its Type attribute, while XML received from the network always
 * yields a RemoteArticulatedFrame.
 */
using ElleVo.ConnectionService.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models
{
    [Export(typeof(IConnectionFactory))]
    public class ArticulatedFrameFactory : IConnectionFactory
    {
        /// <summary>
        /// defaultName is not used, so the new connection keeps the Config default name "Frame".
        /// </summary>
        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            var connection = new LocalArticulatedFrame(defaultId);
            return connection;
        }

        public IConnection CreateConnection(XElement element)
        {
            // A missing or unrecognised Type makes the method return null.
            var type = (string)element.Attribute("Type");

            if (type == LocalArticulatedFrame.SerializationTypeName)
            {
                // The explicit Guid cast throws if the Id element is missing or not a Guid. Frames
                // are only built later, when Load applies the config.
                var connection = new LocalArticulatedFrame((Guid)element.Element("Id"));
                connection.FromXElement(element);
                return connection;
            }

            if (type == RemoteArticulatedFrame.SerializationTypeName)
            {
                var connection = new RemoteArticulatedFrame((Guid)element.Element("Id"));
                connection.FromXElement(element);
                return connection;
            }

            return null;
        }

        public IConnection CreateRemoteConnection(XElement element)
        {
            var type = (string)element.Attribute("Type");

            // A frame saved as local on the sending side is still mirrored here as remote, so both
            // type names map to RemoteArticulatedFrame.
            if (type == LocalArticulatedFrame.SerializationTypeName || type == RemoteArticulatedFrame.SerializationTypeName)
            {
                var connection = new RemoteArticulatedFrame((Guid)element.Element("Id"));
                connection.FromXElement(element);
                return connection;
            }

            return null;
        }

        public void DestroyConnection(IConnection value)
        {
            // nothing to do here
        }


        public string TypeName => "Articulated Frame";
        
        public string TypeDescription => "Articulated frame attached to another frame";

        public string LicenseGroup => string.Empty;

        public Type LocalType => typeof(LocalArticulatedFrame);

        public Type RemoteType => typeof(RemoteArticulatedFrame);
    }
}
