/*
 * Draws a point-to-point guidance as a 3D line between its from and to points, labelled with the
 * grid slope distance and bearing from the tracking data. The constructor runs the update handler
 * once, so the initial state is drawn at creation.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using ElleVo.Geodetics.Extensions;
using ElleVo.Common.Extensions;
using ElleVo.Maps3D.Models;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;

namespace ElleVo.Guidance.ViewModels
{
	public class PointToPointGuidanceMap3DViewModel : GuidanceMap3DViewModel
	{
		public PointToPointGuidanceMap3DViewModel(LayerControl layer, PointToPointGuidance guidanceCalculation)
			: base(layer, guidanceCalculation)
		{
			OnGuidanceUpdated(guidanceCalculation, EventArgs.Empty);
		}

		protected override void OnGuidanceUpdated(object sender, EventArgs e)
		{
			base.OnGuidanceUpdated(sender, e);
			PointToPointGuidance calc = sender as PointToPointGuidance;
			if (calc != null)
			{
				if (!calc.Graphics3D.IsVisible)
				{
					return;
				}
				
				IGuidancePoint from = calc.FromItem as IGuidancePoint;
				IGuidancePoint to = calc.ToItem as IGuidancePoint;
				// Both items must be guidance points and tracking data must exist; otherwise this
				// handler draws nothing.
				if (from != null && to != null)
				{
					// Each point is built from its 2D geographic position plus its own elevation.
					Point3D fromPoint = from.Geographic2D.Geographic2D.ToPoint3D(from.Elevation);
					Point3D toPoint = to.Geographic2D.Geographic2D.ToPoint3D(to.Elevation);

					if (calc.PointToPointTracking != null)
					{
						this.DrawGuidance(fromPoint, toPoint,
										calc.PointToPointTracking.LineData.SlopeDistanceGrid,
										calc.PointToPointTracking.LineData.Bearing,
										calc.Graphics3D.LineColor, calc.Graphics3D.Diameter,
										calc.Graphics3D.TextColor, calc.Graphics3D.TextSize);
					}
				}
			}
		}
	}
}
