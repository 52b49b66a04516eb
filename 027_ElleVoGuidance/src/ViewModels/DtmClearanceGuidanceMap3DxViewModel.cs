/*
 * Hands the newest DTM clearance state from the guidance update event to a later Update call,
 * which draws it as a two-node 3D line with its clearance or clears the model. The state field is
 * swapped with Interlocked so the event side and Update can run on different threads without
 * losing the newest state.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Media.Media3D;
using ElleVo.Guidance.Calculations;
using ElleVo.Maps3DX.MapLayers;

namespace ElleVo.Guidance.ViewModels
{
	class DtmClearanceGuidanceMap3DxViewModel : GuidanceMap3DxViewModel
	{
		private DtmClearanceCalculationState state;

		public DtmClearanceGuidanceMap3DxViewModel(DtmClearanceGuidance guidanceCalculation, GroupLayer parentLayer)
			: base(guidanceCalculation, parentLayer)
		{
			OnGuidanceUpdated(guidanceCalculation, EventArgs.Empty);
		}

		protected override void OnGuidanceUpdated(object sender, EventArgs e)
		{
			var calc = this.Guidance as DtmClearanceGuidance;

			Interlocked.Exchange(ref state, calc?.CalculationState);
			base.OnGuidanceUpdated(sender, e);
		}

		public override void Update()
		{
			if (!isDirty)
			{
				return;
			}

			DtmClearanceGuidance calc = this.Guidance as DtmClearanceGuidance;
			DtmClearanceCalculationState calcState = Interlocked.Exchange(ref state, null);
			
			if (calc != null && calcState != null)
			{
				if (!calc.Graphics3D.IsVisible)
				{
					// Puts the taken state back only if nothing newer was stored meanwhile;
					// returning here leaves isDirty unchanged, so a later Update tries again.
					Interlocked.CompareExchange(ref state, calcState, null);
					return;
				}

				var points = calcState.To3DLineNodes().ToList();
				if (points.Count == 2)
				{
					this.DrawGuidance(points[0], points[1],
									  calcState.Clearance, Common.Units.Angle.Empty,
									  calc.Graphics3D.LineColor, calc.Graphics3D.Diameter,
									  calc.Graphics3D.TextColor, calc.Graphics3D.TextSize);
				}
				else
				{
					ClearModel();
				}
			}
			isDirty = false;
		}
	}
}
