using System.Collections.Generic;

namespace Infragistics.Documents.Reports.PDF.Atoms
{
	/// <summary>
	/// A PDF dictionary: &lt;&lt; /Key value ... &gt;&gt;. With more entries than <see cref="WrapBound"/>, each entry
	/// goes on a line of its own.
	/// </summary>
	internal class Dictionary : IAtom
	{
		private readonly List<KeyValuePair<Name, IAtom>> _entries = new List<KeyValuePair<Name, IAtom>>();

		public int WrapBound { get; set; } = int.MaxValue;

		public void Add(Name key, IAtom value)
		{
			_entries.Add(new KeyValuePair<Name, IAtom>(key, value));
		}

		public void Write(Writer writer)
		{
			bool wrap = _entries.Count > WrapBound;
			writer.Write("<<");
			foreach (var entry in _entries)
			{
				writer.Write(wrap ? (byte)10 : (byte)' ');
				entry.Key.Write(writer);
				writer.Write((byte)' ');
				entry.Value.Write(writer);
			}

			writer.Write(wrap ? (byte)10 : (byte)' ');
			writer.Write(">>");
		}
	}
}
