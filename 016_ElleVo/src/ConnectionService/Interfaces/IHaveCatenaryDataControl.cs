using System;
using System.Collections.Generic;

namespace ElleVo.ConnectionService.Interfaces
{
    // This interface is used to provide a connection with the list of catenary controls, which get created by PoiConnection, so they can configure their guidance points as catenary lines.
	public interface IHaveCatenaryDataControl
	{
		/// <summary>
		/// Identifies the connection that owns the list of catenary controls.
		/// </summary>
		Guid Id { get; }
		string Name { get; }
		IList<ICatenaryControl> CatenaryControlList { get; }

		void AddCatenaryItem(ICatenaryControl item);
	}
}
