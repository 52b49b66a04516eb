/*
 * Holds PDF values in the order they were added and writes them as a bracketed list with one space
 * between items. For example, 1, 2, 3 gives [1 2 3], and an empty array gives [].
 */
using System.Collections.Generic;

namespace Infragistics.Documents.Reports.PDF.Atoms
{
	/// <summary>
	/// A PDF array: [a b c].
	/// </summary>
	internal class Array : IAtom
	{
		private readonly List<IAtom> _items = new List<IAtom>();

		public int Count
		{
			get { return _items.Count; }
		}

		public void Add(IAtom item)
		{
			_items.Add(item);
		}

		public void Write(Writer writer)
		{
			writer.Write((byte)'[');
			for (int i = 0; i < _items.Count; i++)
			{
				if (i > 0)
				{
					writer.Write((byte)' ');
				}

				_items[i].Write(writer);
			}

			writer.Write((byte)']');
		}
	}
}
