/*
 * Passes the newest point-to-point tracking state from the update event to Update, which draws a
 * 3D line between the tracked from and to points, labelled with grid slope distance and bearing.
 * The field is exchanged atomically so the event side and Update can run on different threads;
 * Update takes the state and leaves null behind.
 */
using System;
using System.Threading;
using System.Windows.Media.Media3D;
using ElleVo.Guidance.Calculations;
using ElleVo.Common.Extensions;
using ElleVo.Maps3DX.MapLayers;

namespace ElleVo.Guidance.ViewModels
{
	public class PointToPointGuidanceMap3DxViewModel : GuidanceMap3DxViewModel
	{
		private PointToPointTracking state;

		public PointToPointGuidanceMap3DxViewModel(PointToPointGuidance guidanceCalculation, GroupLayer parentLayer)
			: base(guidanceCalculation, parentLayer)
		{
			OnGuidanceUpdated(guidanceCalculation, EventArgs.Empty);
		}

		protected override void OnGuidanceUpdated(object sender, EventArgs e)
		{
			var calc = this.Guidance as PointToPointGuidance;

			Interlocked.Exchange(ref state, calc?.PointToPointTracking);
			base.OnGuidanceUpdated(sender, e);
		}

		public override void Update()
		{
			if (!isDirty)
			{
				return;
			}

			PointToPointGuidance calc = this.Guidance as PointToPointGuidance;
			PointToPointTracking trackingState = Interlocked.Exchange(ref state, null);
			
			if (trackingState != null)
			{
				if (!calc.Graphics3D.IsVisible)
				{
					// While hidden, the state is restored only if nothing newer was stored, and
					// isDirty stays set so drawing is retried later.
					Interlocked.CompareExchange(ref state, trackingState, null);
					return;
				}

				Point3D fromPoint = trackingState.FromPoint3D;
				Point3D toPoint = trackingState.ToPoint3D;

				// Both points must be valid before anything is drawn.
				if (fromPoint.IsValid() && toPoint.IsValid())
				{
					this.DrawGuidance(fromPoint, toPoint,
                                      trackingState.LineData.SlopeDistanceGrid,
                                      trackingState.LineData.Bearing,
                                      calc.Graphics3D.LineColor, calc.Graphics3D.Diameter,
                                      calc.Graphics3D.TextColor, calc.Graphics3D.TextSize);
				}
			}
			isDirty = false;
		}
	}
}
