using System;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures.Events
{
	/// <summary>
	/// Event data for one Structure; because the constructor throws on null, the implicit
	/// conversion from a null Structure throws too, and the explicit cast returns the stored value.
	/// </summary>
	public class StructureEventArgs : EventArgs
	{
		public StructureEventArgs(Structure structure)
		{
			if (structure == null)
				throw new ArgumentNullException();

			Structure = structure;
		}

		public Structure Structure { get; private set; }

		public static implicit operator StructureEventArgs(Structure structure)
		{
			return new StructureEventArgs(structure);
		}

		public static explicit operator Structure(StructureEventArgs e)
		{
			return e.Structure;
		}
	}
}
