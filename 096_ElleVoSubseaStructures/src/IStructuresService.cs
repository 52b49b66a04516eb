/*
 * Pairs a read-only view of structures, a list with added and removed events, with a service
 * interface that also adds, removes and saves them.
 */
using System.Collections.Generic;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures
{
	public interface IStructuresProvider
	{
		IList<Structure> Structures { get; }

		event System.EventHandler<StructureEventArgs> StructureAdded;

		event System.EventHandler<StructureEventArgs> StructureRemoved;
	}

	public interface IStructuresService : IStructuresProvider
	{
		void AddStructure(Structure item);

		void RemoveStructure(Structure item);

		void SaveStructures();
	}
}
