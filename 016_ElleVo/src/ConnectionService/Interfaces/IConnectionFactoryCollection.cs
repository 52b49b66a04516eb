/*
 * Gathers the connection factories and offers creation from saved or remote XML across all of
 * them.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.Interfaces
{
    public interface IConnectionFactoryCollection
    {
        IEnumerable<IConnectionFactory> ConnectionFactories { get; }

        IConnection CreateConnection(XElement element);
        IConnection CreateRemoteConnection(XElement element);
    }
}
