/*
 * MEF-exported factory that turns XML into user observation connections. CreateConnection picks
 * the local or remote class from the Type attribute that ToXElement writes. CreateRemoteConnection
 * builds the remote class for either type name. Both methods return null for any other type.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.ConnectionService.Interfaces;

namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    [Export(typeof(IConnectionFactory))]
    public class UserObservationSourceFactory : IConnectionFactory
    {
        public IConnection CreateLocalConnection(Guid defaultId, string defaultName)
        {
            return new LocalUserObservationSource(defaultId);
        }

        public IConnection CreateConnection(XElement element)
        {
            var type = (string) element.Attribute("Type");
            if (type == "UserObservationSource")
            {
                // The Id element is cast to Guid before FromXElement runs, so the instance carries
                // the stored Id from the start. A missing Id element makes this cast throw.
                var localUserObserationSource = new LocalUserObservationSource((Guid) element.Element("Id"));
                localUserObserationSource.FromXElement(element);
                return localUserObserationSource;
            }

            if (type == "RemoteUserObservationSource")
            {
                var remoteUserObservationSource = new RemoteUserObservationSource((Guid) element.Element("Id"));
                remoteUserObservationSource.FromXElement(element);
                return remoteUserObservationSource;
            }

            return null;
        }

        public IConnection CreateRemoteConnection(XElement element)
        {
            var type = (string) element.Attribute("Type");
            if (type == "UserObservationSource" ||
                type == "RemoteUserObservationSource")
            {
                var remoteUserObservationSource = new RemoteUserObservationSource((Guid) element.Element("Id"));
                remoteUserObservationSource.FromXElement(element);
                return remoteUserObservationSource;
            }

            return null;
        }

        public void DestroyConnection(IConnection value)
        {
        }

        public string TypeName => "User Observation";
        public string TypeDescription => "User observation shared on multiple systems";
        public string LicenseGroup => string.Empty;

        public Type LocalType => typeof(LocalUserObservationSource);

        public Type RemoteType => typeof(RemoteUserObservationSource);
    }
}
