/*
 * Builds 3D polyline connections for the connection service. A local one is made from an id and an
 * optional name. A local or remote one is rebuilt from XML, where the Type attribute picks the
 * class and the Id attribute supplies the id before FromXElement reads the rest. The factory also
 * reports its display names and the two concrete types.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.ConnectionService;
using ElleVo.ConnectionService.Interfaces;

namespace ElleVo.Line3DConnection.Models
{
    [Export(typeof(IConnectionFactory))]
    public class Line3DFactory : IConnectionFactory
    {
        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            var connection = new LocalLine3D(defaultId);
            // A null, empty or whitespace name keeps whatever name the LocalLine3D constructor
            // assigns.
            if (!string.IsNullOrWhiteSpace(defaultName))
                connection.Name = defaultName;
            return connection;
        }

        public IConnection CreateConnection(XElement element)
        {
            string type = (string)element.Attribute("Type");
            if (type == "LocalLine3D")
            {
                // The explicit Guid conversion throws when the Id attribute is missing or is not a
                // valid GUID.
                var connection = new LocalLine3D((Guid)element.Attribute("Id"));
                connection.FromXElement(element);
                return connection;
            }
            else if (type == "RemoteLine3D")
            {
                var connection = new RemoteLine3D((Guid)element.Attribute("Id"));
                connection.FromXElement(element);
                return connection;
            }
            // Any other Type value, including a missing attribute, gives null.
            return null;
        }

        public IConnection CreateRemoteConnection(XElement element)
        {
            string type = (string)element.Attribute("Type");
            // Both stored types are rebuilt as RemoteLine3D here, so an element saved from a local
            // line also comes back as a remote one.
            if (type == "LocalLine3D" || type == "RemoteLine3D")
            {
                var connection = new RemoteLine3D((Guid)element.Attribute("Id"));
                connection.FromXElement(element);
                return connection;
            }
            return null;
        }

        /// <summary>
        /// Empty: the factory keeps no reference to the connections it creates, so there is nothing
        /// to release.
        /// </summary>
        public void DestroyConnection(IConnection value)
        {
        }

        public string TypeName
        {
            get { return "3D Polyline"; }
        }

        public string TypeDescription
        {
            get { return "3D Polyline"; }
        }

        public string LicenseGroup
        {
            get { return string.Empty; }
        }

        public Type LocalType
        {
            get { return typeof(LocalLine3D); }
        }

        public Type RemoteType
        {
            get { return typeof(RemoteLine3D); }
        }
    }
}
