/*
 * Creates connections of one kind: new local ones, ones loaded from saved XML and remote ones from
 * network XML. It also names their local and remote types.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.Interfaces
{
	public interface IConnectionFactory
	{
		string TypeName { get; }
		string TypeDescription { get; }
		string LicenseGroup { get; }
		Type LocalType { get; }
		Type RemoteType { get; }

		IConnection CreateLocalConnection(Guid id, string defaultName);
		IConnection CreateConnection(XElement element);
		IConnection CreateRemoteConnection(XElement element);
		void DestroyConnection(IConnection value);
	}
}
