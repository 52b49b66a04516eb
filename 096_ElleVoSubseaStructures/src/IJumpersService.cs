/*
 * Declares read access to jumpers with added and removed events, and a service extending it with
 * add, remove and save operations.
 */
using System.Collections.Generic;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures
{
	public interface IJumpersProvider
	{
		IList<Jumper> Jumpers { get; }

		event System.EventHandler<JumperEventArgs> JumperAdded;

		event System.EventHandler<JumperEventArgs> JumperRemoved;
	}

	public interface IJumpersService : IJumpersProvider
	{
		void AddJumper(Jumper item);

		void RemoveJumper(Jumper item);

		void SaveJumpers();
	}
}
