/*
 * Lets a user edit the graphics settings of a point-to-route guidance without changing them until
 * they are saved. The two line styles are edited through their own polyline config view models,
 * and the corridor width is copied into a local property. HasChanges, SaveChanges and
 * RevertChanges each act on both sub-view models, on the width and then on the base class.
 */
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Guidance.ViewModels
{
	public class ConfigurePointToRouteCalculationGraphicsViewModel : ConfigureCalculationGraphicsViewModel
	{
		private PointToRouteGuidanceGraphics PointToRouteGuidanceGraphics { get; }

		public PolylineEntityConfigViewModel RefToPCALineEntityConfigViewModel { get; private set; }
		public PolylineEntityConfigViewModel CorridorConfigViewModel { get; private set; }
		/// <summary>
		/// Working copy of the width. The graphics object receives it only in SaveChanges, and
		/// RevertChanges reloads it from there.
		/// </summary>
		public Length CorridorWidth { get; set; }

		public ConfigurePointToRouteCalculationGraphicsViewModel(PointToRouteGuidanceGraphics graphics)
			: base(graphics)
		{
			PointToRouteGuidanceGraphics = graphics;

			RefToPCALineEntityConfigViewModel = new PolylineEntityConfigViewModel(graphics.ReferenceToPCALineConfig);
			CorridorConfigViewModel = new PolylineEntityConfigViewModel(graphics.CorridorLineConfig);
			CorridorWidth = graphics.CorridorWidth;
		}

		public override bool HasChanges()
		{
			return base.HasChanges()
				|| RefToPCALineEntityConfigViewModel.HasChanges()
				|| CorridorConfigViewModel.HasChanges()
				|| CorridorWidth != PointToRouteGuidanceGraphics.CorridorWidth;
		}

		public override void SaveChanges()
		{
			RefToPCALineEntityConfigViewModel.SaveChanges();
			CorridorConfigViewModel.SaveChanges();
			PointToRouteGuidanceGraphics.CorridorWidth = CorridorWidth;

			base.SaveChanges();
		}

		public override void RevertChanges()
		{
			RefToPCALineEntityConfigViewModel.RevertChanges();
			CorridorConfigViewModel.RevertChanges();
			CorridorWidth = PointToRouteGuidanceGraphics.CorridorWidth;

			base.RevertChanges();
		}
	}
}
