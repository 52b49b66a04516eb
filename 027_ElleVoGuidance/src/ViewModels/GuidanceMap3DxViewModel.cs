/*
 * Draws guidance calculations on a 3D map as child layers of a service's group layer. The factory
 * picks the concrete view model for the calculation's type. The base class subscribes to the
 * calculation's Updated and ConfigChanged events through its Guidance property and marks itself
 * dirty on updates. Subclasses do the drawing from Update through DrawGuidance, which throttles
 * calls and creates, updates or removes the child layer on the dispatcher captured at
 * construction.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;
using ElleVo.Common.Interfaces;

namespace ElleVo.Guidance.ViewModels
{
	internal static class GuidanceMap3dxViewModelFactory
	{
		public static GuidanceMap3DxViewModel Create(GuidanceCalculation guidanceCalculation, GroupLayer parentLayer)
		{
			// The first matching type wins. Any other calculation type yields null, which callers
			// skip.
			if (guidanceCalculation is PointToPointGuidance pointToPointGuidance)
				return new PointToPointGuidanceMap3DxViewModel(pointToPointGuidance, parentLayer);
			if (guidanceCalculation is PointToRouteGuidance pointToRouteGuidance)
				return new PointToRouteGuidanceMap3DxViewModel(pointToRouteGuidance, parentLayer);
			if (guidanceCalculation is Point3DToLine3DGuidance pointToLine3DGuidance)
				return new Point3DToLine3DGuidanceMap3DxViewModel(pointToLine3DGuidance, parentLayer);
			if (guidanceCalculation is Line3DToLine3DGuidance line3DToLine3DGuidance)
				return new Line3DToLine3DGuidanceMap3DxViewModel(line3DToLine3DGuidance, parentLayer);
			if (guidanceCalculation is DtmClearanceGuidance dtmClearanceGuidance)
				return new DtmClearanceGuidanceMap3DxViewModel(dtmClearanceGuidance, parentLayer);

			return null;
		}
	}

	public abstract class GuidanceMap3DxViewModel : IUniqueName, IUpdateable3DxMapItem
	{
		private DataLayer layer;
		private Dispatcher dispatcher;
		private GuidanceCalculation guidance;
		private static readonly TimeSpan MinUpdateInterval = TimeSpan.FromSeconds(2);


		protected GuidanceMap3DxViewModel(GuidanceCalculation guidanceCalculation, GroupLayer parentLayer)
		{
			if (guidanceCalculation == null)
				throw new ArgumentNullException(nameof(guidance));

			Id = guidanceCalculation.Id;
			dispatcher = Dispatcher.CurrentDispatcher;

			Guidance = guidanceCalculation;
			ParentLayer = parentLayer;
		}

		public Guid Id { get; set; }

		public string Name { get; set; }
		public string Description { get; set; }

		public GuidanceCalculation Guidance
		{
			get => guidance;
			set
			{
				// Swapping the calculation moves both event handlers from the old one to the new
				// one. Setting null, as Dispose does, only detaches them.
				if (guidance != value)
				{
					if (guidance != null)
					{
						guidance.Updated -= OnGuidanceUpdated;
						guidance.ConfigChanged -= OnGuidanceConfigChanged;
					}

					guidance = value;

					if (guidance != null)
					{
						guidance.Updated += OnGuidanceUpdated;
						guidance.ConfigChanged += OnGuidanceConfigChanged;
					}
				}
			}
		}

		public GroupLayer ParentLayer { get; }

		protected bool isDirty;

		protected virtual void OnGuidanceUpdated(object sender, EventArgs e)
		{
			isDirty = true;
		}

		/// <summary>
		/// Subtracts other from point on each axis; for example, (5, 5, 5) relative to (2, 3, 4)
		/// gives (3, 2, 1).
		/// </summary>
		private static Point3D RelativePoint3DTo(Point3D point, Point3D other)
		{
			return new Point3D(point.X - other.X,
				point.Y - other.Y,
				point.Z - other.Z);
		}

		protected void DrawGuidance(Point3D fromPt, Point3D toPt, Length range, Angle bearing, Color color, Length diameter, Color textColor, double textSize)
		{
			if (!fromPt.IsValid() || !toPt.IsValid())
				return;

			// Calls closer than two seconds to the last accepted one are dropped, not deferred.
			// After a draw at 10.0 s, a call at 11.5 s returns and one at 12.0 s proceeds.
			// lastDrawTime starts at TimeSpan.MinValue, so the first call passes.
			var currentDrawTime = TimeController.SystemNow;
			if (currentDrawTime < lastDrawTime + MinUpdateInterval)
				return;
			lastDrawTime = currentDrawTime;

			try
			{
				dispatcher.BeginInvoke(new Action(() =>
				{
					if (this.guidance == null)
						return;

					// Identical end points count as invalid, so a zero-length guidance removes an
					// existing layer instead of drawing it.
					bool validGuidance = this.guidance != null && fromPt.IsValid() && toPt.IsValid() && fromPt != toPt;

					if (layer == null)
					{
						// A new layer is created directly from the end points. The label is set
						// only on later calls that update an existing layer.
						if (validGuidance)
						{
							layer = MapLayersHelper.AddGuidanceChildLayerAsync(this.guidance.Id, this.ParentLayer, this.guidance.Name, fromPt, toPt, diameter.Projected2DValue, color);
						}
					}
					else
					{
						if (!validGuidance)
						{
							layer.Dispose();
							layer = null;
						}
						else
						{
							// The label sits at the midpoint; for example, (0, 0, 0) to (10, 20,
							// -4) puts it at (5, 10, -2).
							var labelInfo = new DataLayerLabelInfo(this.guidance.FormatLabel3D(), new Point3D((fromPt.X + toPt.X) / 2, (fromPt.Y + toPt.Y) / 2, (fromPt.Z + toPt.Z) / 2));

							MapLayersHelper.UpdateGuidancePositioning(layer, fromPt, toPt, labelInfo);
						}
					}
				}));
			}
			catch (Exception)
			{
			}
		}

		protected void AddLabel(TubeControl model, string label, Point3D origin, Vector3D offset, double rotation)
		{
			var labelG = ModelHelper.CreateTextLabel3D(label, Brushes.Black, origin, offset, rotation);
			if (label != null)
			{
				model.Children.Add(labelG);
			}
		}

		private void OnGuidanceConfigChanged(object sender, EventArgs e)
		{
			// This runs on the dispatcher without blocking. Because OnGuidanceUpdated is virtual,
			// subclass overrides react to a config change the same way they react to an update.
			dispatcher.InvokeWithoutBlocking(() =>
			{
				ClearModel();
				OnGuidanceUpdated(Guidance, EventArgs.Empty);
			});
		}

		protected void ClearModel()
		{
		}

		public abstract void Update();

		private TimeSpan lastDrawTime = TimeSpan.MinValue;

		public void Dispose()
		{
			if (layer != null)
				layer.Dispose();
			Guidance = null;
		}
	}
}
