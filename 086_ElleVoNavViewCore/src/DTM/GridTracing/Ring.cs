/*
 * Holds one outline as a read-only collection of points built over the list passed in.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace ElleVo.NavViewCore.DTM.GridTracing
{
	public class Ring
		: ReadOnlyCollection<Point>
	{
		public Ring(IList<Point> points)
			: base(points)
		{
		}
    }
}
