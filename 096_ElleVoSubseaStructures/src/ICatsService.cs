/*
 * Splits cat access into a read side, which is a list plus changed, added and removed events, and
 * a write side that adds, removes and saves cats.
 */
using System.Collections.Generic;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures
{
	public interface ICatsProvider
	{
		IList<Cat> Cats { get; }

		event System.EventHandler<System.EventArgs> CatsChanged;

		event System.EventHandler<CatEventArgs> CatAdded;

		event System.EventHandler<CatEventArgs> CatRemoved;
	}

	public interface ICatsService : ICatsProvider
	{
		void AddCat(Cat item);

		void RemoveCat(Cat item);

		void SaveCats();
	}
}
