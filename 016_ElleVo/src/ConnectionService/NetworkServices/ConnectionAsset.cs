/*
 * Wraps a connection so it can be shared as a network asset, forwarding its identity fields and
 * turning its XML into a DTO.
 */
using ElleVo.Common.Interfaces;
using System;

namespace ElleVo.ConnectionService.NetworkServices
{
	internal class ConnectionAsset : NetworkService.Models.ISharedAsset, IUniqueName
	{
		private readonly Interfaces.IConnection connection;

		public ConnectionAsset(Interfaces.IConnection connection)
		{
			if (connection == null) throw new ArgumentNullException();
			this.connection = connection;
		}

		public Guid Id => connection.Id;

		public string Name => connection.Name;

		public string Description => connection.Description;

		public string Version => connection.RowVersion;

		/// <summary>
		/// Prefers the network form, and falls back to the full config form when that returns null,
		/// as the remote distributor's does.
		/// </summary>
		public System.Xml.Linq.XElement Element => connection.ToNetworkXElement("NetworkConnection") ?? connection.ToXElement("Connection");

		public ElleVo.NetworkServices.DataService.AssetDTO ToDTO()
		{
			return new ElleVo.NetworkServices.DataService.AssetDTO()
			{
				Id = this.Id,
				XmlData = this.Element.ToString(),
			};
		}
	}
}
