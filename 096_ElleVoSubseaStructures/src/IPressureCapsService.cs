/*
 * Defines a pressure-cap provider exposing the list and its changed, added and removed events, and
 * a service that extends it with methods to add, remove and save caps.
 */
using System.Collections.Generic;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures
{
	public interface IPressureCapsProvider
	{
		IList<PressureCap> PressureCaps { get; }

		event System.EventHandler<System.EventArgs> PressureCapsChanged;

		event System.EventHandler<PressureCapEventArgs> PressureCapAdded;

		event System.EventHandler<PressureCapEventArgs> PressureCapRemoved;
	}

	public interface IPressureCapsService : IPressureCapsProvider
	{
		void AddPressureCap(PressureCap item);

		void RemovePressureCap(PressureCap item);

		void SavePressureCaps();
	}
}
