/*
 * Wraps a non-null Cat as event data, with an implicit conversion from Cat and an explicit cast
 * back to it.
 */
using System;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures.Events
{
	public class CatEventArgs : EventArgs
	{
		public CatEventArgs(Cat cat)
		{
			if (cat == null)
				throw new ArgumentNullException();

			Cat = cat;
		}

		public Cat Cat { get; private set; }

		public static implicit operator CatEventArgs(Cat cat)
		{
			return new CatEventArgs(cat);
		}

		public static explicit operator Cat(CatEventArgs e)
		{
			return e.Cat;
		}
	}
}
