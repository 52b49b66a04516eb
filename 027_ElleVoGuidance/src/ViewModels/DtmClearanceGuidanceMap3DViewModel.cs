/*
 * Draws the DTM clearance guidance as one 3D line between two nodes, labelled with the clearance
 * value, each time the guidance calculation reports an update. The constructor runs the update
 * handler once, so the current state is drawn as soon as the view model is created.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using ElleVo.Guidance.Calculations;
using ElleVo.Common.Extensions;
using ElleVo.Maps3D.Models;

namespace ElleVo.Guidance.ViewModels
{
	class DtmClearanceGuidanceMap3DViewModel : GuidanceMap3DViewModel
	{
		public DtmClearanceGuidanceMap3DViewModel(LayerControl layer, DtmClearanceGuidance guidanceCalculation)
			: base(layer, guidanceCalculation)
		{
			OnGuidanceUpdated(guidanceCalculation, EventArgs.Empty);
		}

		protected override void OnGuidanceUpdated(object sender, EventArgs e)
		{
			base.OnGuidanceUpdated(sender, e);
			DtmClearanceGuidance calc = sender as DtmClearanceGuidance;
			if (calc != null)
			{
				if (!calc.Graphics3D.IsVisible)
				{
					return;
				}

				DtmClearanceCalculationState state = calc.CalculationState;
				var points = state.To3DLineNodes().ToList();
				if (points.Count == 2)
				{
						// A clearance has no bearing, so an empty angle is passed.
						DrawGuidance(points[0], points[1],
								state.Clearance, Common.Units.Angle.Empty,
								calc.Graphics3D.LineColor, calc.Graphics3D.Diameter,
								calc.Graphics3D.TextColor, calc.Graphics3D.TextSize);
				}
				else
				{
					Dispatcher.InvokeWithoutBlocking(this.ClearModel);
				}
			}
		}
	}
}
