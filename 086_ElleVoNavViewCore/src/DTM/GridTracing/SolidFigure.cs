/*
 * Pairs an exterior ring with the rings of its holes; both are set once in the constructor and
 * cannot be changed from outside.
 */
using System.Collections.ObjectModel;

namespace ElleVo.NavViewCore.DTM.GridTracing
{
	public class SolidFigure
	{
		public SolidFigure(Ring exteriorRing, ReadOnlyCollection<Ring> interiorRings)
		{
			ExteriorRing = exteriorRing;
			InteriorRings = interiorRings;
		}

		public Ring ExteriorRing { get; private set; }
		
		public ReadOnlyCollection<Ring> InteriorRings { get; private set; }
	}
}
