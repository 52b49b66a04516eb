/*
 * Exported through MEF as an IConnectionFactory that builds crane connections, either fresh from
 * an Id and name or from saved XML. The XML's Type attribute chooses the subclass, and any other
 * type value yields null instead of an exception.
 */
using ElleVo.ConnectionService.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.Cranes.Models
{
    [Export(typeof(IConnectionFactory))]
    public class CraneFactory : IConnectionFactory
    {
        #region IConnectionFactory Implementation

        public string TypeName
        {
            get { return "Crane"; }
        }

        public string TypeDescription
        {
            get { return "Mast Crane"; }
        }

        public string LicenseGroup
        {
            get { return string.Empty; }
        }

        public Type LocalType
        {
            // CreateLocalConnection builds a RealTimeCrane and CreateRemoteConnection a RemoteCrane.
            get { return typeof (RealTimeCrane); }
        }

        public Type RemoteType
        {
            get { return typeof (RemoteCrane); }
        }

        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            // A blank or whitespace name keeps the Crane's own default name.
            var local = new Crane(defaultId);
            if(!string.IsNullOrWhiteSpace(defaultName)) local.Name = defaultName;
            return new RealTimeCrane(local);
        }

        public IConnection CreateConnection(XElement element)
        {
            var type = (string)element.Attribute("Type");
            if (type == "RealTimeCrane" ||
                type == "RemoteCrane")
            {
                // The explicit Guid conversion throws when the Id attribute is missing or
                // malformed. The crane is built with this Id first because CraneConnection takes
                // its Id from the crane, and FromXElement does not read it.
                var id = (Guid)element.Attribute("Id");
                var crane = new Crane(id);
                CraneConnection connection;
                if(type == "RemoteCrane")
                {
                    connection = new RemoteCrane(crane);
                }
                else
                {
                    connection = new RealTimeCrane(crane);
                }
                connection.FromXElement(element);
                return connection;
            }
            return null;
        }

        /// <summary>
        /// Unlike CreateConnection, both recognised type values produce a RemoteCrane here; the
        /// stored Type only decides whether anything is built.
        /// </summary>
        public IConnection CreateRemoteConnection(XElement element)
        {
            var type = (string)element.Attribute("Type");
            if (type == "RealTimeCrane" ||
                type == "RemoteCrane")
            {
                var id = (Guid)element.Attribute("Id");
                var crane = new Crane(id);
                var local = new RemoteCrane(crane);
                local.FromXElement(element);
                return local;
            }
            return null;
        }

        public void DestroyConnection(IConnection value)
        {
        }

        #endregion
    }
}
