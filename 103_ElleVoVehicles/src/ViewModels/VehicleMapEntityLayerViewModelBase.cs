/*
 * Builds the per-vehicle map entities: a labelled diamond marker with a body outline drawn through
 * a render strategy, and a course arrow whose length follows speed. Both entity layer view models
 * read the vehicle's rigid body state in UpdateLayer, project the position to map coordinates, and
 * hide their entity when the position or the needed angle is invalid. Each subscribes to the
 * vehicle's ConfigChanged event to restyle itself and unsubscribes in Dispose. SelectableVehicle
 * is handed to each entity as its ISelectable and builds a context menu of edit, offset-history
 * and guidance commands, most of them iterator methods yielding IResult steps.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Framework.Results;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.NavViewCore.Observations;


using ElleVo.Common.Helpers;
using ElleVo.Vehicles;
using ElleVo.Vehicles.Models;

using System.Windows.Media;
using System.Linq;

namespace ElleVo.Vehicles.ViewModels {
	
	internal static class BrushExtensions
	{
		/// <summary>
		/// Returns a new brush built from the colour when one is present, otherwise the very
		/// defaultBrush instance passed in.
		/// </summary>
		public static SolidColorBrush GetBrush(this Color? color, SolidColorBrush defaultBrush)
		{
			return color.HasValue ? new SolidColorBrush(color.Value) : defaultBrush;
		}
	}

    /// <summary>
    /// The constructor subscribes to the vehicle's ConfigChanged event and Dispose unsubscribes, so
    /// an instance that is never disposed stays referenced by the vehicle's event.
    /// </summary>
    internal abstract class VehicleMapEntityLayerViewModelBase : MapEntityLayerViewModel {

	    protected SolidColorBrush vehicleBrush;
	    internal const string SerializationName = "Vehicle";
		/// <summary>
		/// Returns null for a null vehicle, so callers must check the result, as AddOutlineEntity
		/// does; otherwise it always builds a VehicleMapEntityLayerViewModel.
		/// </summary>
		public static VehicleMapEntityLayerViewModelBase Create(MapEntityLayer layer, Vehicle item, IFileSyncService fileSyncService, XElement configElement =null) {
		    return item != null ? new VehicleMapEntityLayerViewModel(layer, item, fileSyncService, configElement) : null;
		}

	    /// <summary>
	    /// The handler is virtual and is attached here, before any derived constructor body runs,
	    /// so an override can be called before the derived fields are set.
	    /// </summary>
	    protected VehicleMapEntityLayerViewModelBase(MapEntityLayer entityLayer, Vehicle vehicle) : base(entityLayer) {
		    Vehicle = vehicle;
		    vehicle.ConfigChanged += OnVehicleConfigChanged;
	    }

		public Vehicle Vehicle { get; }

        protected virtual void OnVehicleConfigChanged(object sender, System.EventArgs e)
        {
        }

	    public override XName XName => SerializationName;

	    /// <summary>
	    /// Unsubscribes before the base releases its resources, so no config event reaches a
	    /// half-disposed object.
	    /// </summary>
	    public override void Dispose() {
		    Vehicle.ConfigChanged -= OnVehicleConfigChanged;
		    base.Dispose();
	    }
    }

	internal class VehicleMapEntityLayerViewModel : VehicleMapEntityLayerViewModelBase {
		private readonly RenderObjectGraphics2DStrategy objectGraphics2DStrategy;
		private readonly Dispatcher                 dispatcher;
		/// <summary>
		/// Set to true only at the end of the constructor; until then OnVehicleConfigChanged
		/// returns at once, because crpEntity and the strategy may still be null.
		/// </summary>
		private          bool                       isLoaded;
		private          MapLabeledSymbolEntity     crpEntity;
		private          ISelectable                selectable;

		public VehicleMapEntityLayerViewModel(MapEntityLayer layer, Vehicle vehicle, IFileSyncService fileSyncService, XElement configElement =null): base(layer, vehicle) {
	        // The marker uses this brush as both LabelBrush and Stroke; on a colour change it is
	        // replaced by a new brush, not edited in place.
	        vehicleBrush                               = new SolidColorBrush(vehicle.ObjectGraphics2D.Config.OutlineConfig.Color);
			dispatcher                = Application.Current.Dispatcher;
			selectable = new SelectableVehicle(vehicle, fileSyncService);
            crpEntity                  = new MapLabeledSymbolEntity(entityLayer.Map, null, this) {
				SymbolType  = EntitySymbolType.Diamond,
				SymbolSize  = 5,
				Opacity     = 0.75,
				LabelBrush  = vehicleBrush,
			    Stroke      = vehicleBrush,
				Label       = vehicle.Name,
				LabelPosition = PositionOrigin.BottomLeft,
				TextPosition  = PositionOrigin.TopRight,
				MinimumScale= 0,
				LabelMinimumScale= 0,
                ISelectable = selectable,
                UniqueName  = vehicle
            };
			crpEntity.UpdateConfig(this.Vehicle.TextGraphicsConfig);
			entityLayer.AddVisual(crpEntity);
			// The strategy is created after the marker is on the layer, and UpdateLayer comes
			// last, because UpdateLayer uses both crpEntity and objectGraphics2DStrategy.
			objectGraphics2DStrategy = new RenderObjectGraphics2DStrategy(this.Vehicle.ObjectGraphics2D, this.selectable, entityLayer);
			isLoaded = true;
			UpdateLayer();
		}

		protected override void OnVehicleConfigChanged(object sender, System.EventArgs e)
        {
	        if(!isLoaded) return;
            base.OnVehicleConfigChanged(sender, e);
            // The label and stroke are assigned only when they differ, so an unchanged config
            // leaves the marker properties alone.
            if (crpEntity.Label != Vehicle.Name)
            {
	            crpEntity.Label = Vehicle.Name;
            }
			if (!vehicleBrush.Color.Equals(Vehicle.ObjectGraphics2D.Config.OutlineConfig.Color)) {
				vehicleBrush = new SolidColorBrush(Vehicle.ObjectGraphics2D.Config.OutlineConfig.Color);
				crpEntity.Stroke = vehicleBrush;
			}
            crpEntity.UpdateConfig(this.Vehicle.TextGraphicsConfig);
            try {
				// ApplyConfig is queued on the UI dispatcher that was captured at construction, so
				// this handler may run on any thread without waiting for the render strategy.
				dispatcher.InvokeWithoutBlocking(() => {
		            objectGraphics2DStrategy.ApplyConfig();
	            });
            }
            catch
            {

            }

        }


		public override void UpdateLayer() {
			// While the layer is hidden nothing is updated, so the entities keep their last
			// position until an update arrives after the layer becomes visible again.
			if (entityLayer.Visibility != Visibility.Visible) {
				return;
			}

			var rigidBodyState = Vehicle.RigidBodyState;
			// The label is recomputed from VehicleLabel2D on every update, so it overwrites the
			// plain Name set by the config handler.
			crpEntity.Label = Vehicle.VehicleLabel2D();
			if (rigidBodyState.Geographic2D != null && rigidBodyState.Geographic2D.IsValid) {
				var p = rigidBodyState.Geographic2D.ToProjected2D();
				// Scale is the inverse of the projection's point scale factor at the vehicle; for
				// example, a factor of 0.9996 gives a scale of about 1.0004.
				var scale = 1.0 / Geodesy.Instance.Working.PointScaleFactor(rigidBodyState.Geographic2D);
				var point = Projection.ProjectToMap(p);
				if (rigidBodyState.Heading.IsValid) {
					// A true heading is converted to a grid heading at the projected point;
					// without a valid heading the outline is still moved, but with Angle.Invalid
					// as its rotation.
					var transform = Geodesy.Instance.Working.TrueToGridHeading(rigidBodyState.Heading, p);
					objectGraphics2DStrategy.UpdatePosition(p, transform, scale);
				}
				else {
					objectGraphics2DStrategy.UpdatePosition(p, Angle.Invalid, scale);
				}
				crpEntity.Origin = point;
			}
			else {
				// Without a valid position the marker is hidden and the strategy gets an invalid
				// position with scale 1.
				crpEntity.Origin = MapEntity.PositionInvalid;
				objectGraphics2DStrategy.UpdatePosition(Projected2D.Invalid, Angle.Empty, 1);
			}
		}

		/// <summary>
		/// The strategy is cleaned up here, then the base releases the rest.
		/// </summary>
		public override void Dispose() {
			objectGraphics2DStrategy.Cleanup();
			base.Dispose();
		}
	}

	/// <summary>
	/// A separate entity layer that draws a speed-scaled arrow along the course over ground; it
	/// does not derive from VehicleMapEntityLayerViewModelBase.
	/// </summary>
	internal class VehicleVectorMapEntityLayerViewModel : MapEntityLayerViewModel {
        private readonly MapArrowEntity arrowEntity;
        public VehicleVectorMapEntityLayerViewModel(MapEntityLayer layer, Vehicle vehicle, IVehicleServiceSettings vehicleServiceSettings, IFileSyncService fileSyncService, XElement configElement =null): base(layer) {
            Settings = vehicleServiceSettings;
            Vehicle = vehicle;
		    var selectable = new SelectableVehicle(vehicle, fileSyncService);
            // ArrowSize 10 is only the first value; UpdateLayer replaces it from the settings
            // whenever speed over ground is valid.
            arrowEntity = new MapArrowEntity(entityLayer.Map, null, this) {
                ArrowHeadRatio     = 0.2,
                ArrowSize          = 10,
                DeflectionAngle = Angle.FromDegrees(30),
                MinimumScale    = 0,
                ISelectable     = selectable
            };
			arrowEntity.UpdateConfig(vehicle.GetArrowConfig());
            entityLayer.AddVisual(arrowEntity);
			FromXElement(configElement);
            UpdateLayer();
            // The subscription is made after arrowEntity is built and placed, so the handler never
            // sees it null.
            this.Vehicle.ConfigChanged              += OnVehicleConfigChanged;
	    }

		public Vehicle Vehicle { get; }

        private IVehicleServiceSettings Settings { get; }

        protected void OnVehicleConfigChanged(object sender, System.EventArgs e)
        {
	        arrowEntity.UpdateConfig(Vehicle.GetArrowConfig());
		}

		public override void UpdateLayer() {
			if (entityLayer.Visibility != Visibility.Visible) {
				return;
			}

			var rigidBodyState = Vehicle.RigidBodyState;
            if (rigidBodyState.Geographic2D != null && rigidBodyState.Geographic2D.IsValid) {
	            var point = Projection.ProjectToMap(rigidBodyState.Geographic2D.ToProjected2D());
	            // The arrow follows course over ground, not the body heading used by the outline.
	            var heading = rigidBodyState.COG;
				if (heading.IsValid) {
					// With an invalid speed the arrow keeps its previous size but still moves and
					// turns.
					if (rigidBodyState.SOG.IsValid) {
						arrowEntity.ArrowSize = Settings.ArrowSize(rigidBodyState.SOG);
					}
					arrowEntity.Origin = point;
					var cogT = Geodesy.Instance.Working.TrueToGridHeading(rigidBodyState.COG, rigidBodyState.Geographic2D);
					// The scale matrix flips the Y axis and is multiplied by a rotation through
					// the grid course in decimal degrees.
					arrowEntity.TransformMatrix = MapEntity.CreateScaleMatrix(1, -1)*MapEntity.CreateRotationMatrix(cogT.DecimalDegrees);
				}
				else {
					// A valid position without a valid course still hides the arrow.
					arrowEntity.Origin = MapEntity.PositionInvalid;
				}
			}
			else {
				arrowEntity.Origin = MapEntity.PositionInvalid;
			}
		}

		public override void Dispose() {
			Vehicle.ConfigChanged-= OnVehicleConfigChanged;
			base.Dispose();
		}
	}


	/// <summary>
	/// Gives a map entity its context menu; the menu is built afresh on each ContextMenu get, so it
	/// reflects the vehicle's current offsets and guidance calculations.
	/// </summary>
	internal class SelectableVehicle : ISelectable {
		private readonly IFileSyncService fileSyncService;
		private readonly Vehicle     vehicle;

		public SelectableVehicle(Vehicle vehicle, IFileSyncService fileSyncService) {
			this.vehicle = vehicle;
			this.fileSyncService = fileSyncService;
			
		}

		public IMenu ContextMenu {
			get {
				var menu = new MenuItem(vehicle.Name);
				menu.Children.Add(new MenuItem("Edit", Edit,CanEdit));
				// The clear-history item is added only when at least one offset location has
				// history enabled; CanClearHistory repeats the same test, so the command is
				// disabled if that changes while the menu is open.
				var offsetHistoryEnabled = vehicle.OffsetLocations.FirstOrDefault(o => o.IsHistoryEnabled);
				if (offsetHistoryEnabled != null) {
					menu.Children.Add(new MenuItem("Clear offset histories", ClearHistory, CanClearHistory));
				}
				menu.Children.Add(GuidanceMenu);
				return new MenuViewModel{menu};
			}
		}

		public MenuItem GuidanceMenu {
			get {
				var guidanceMenu = new MenuItem("Guidance");
				guidanceMenu.Children.Add(new MenuItem("New", Track));
				var guidanceService = IoC.Get<Guidance.Models.UserGuidanceService>();
				var objectIds = new List<Guid>
				{
					vehicle.Id
				};
				// The query covers the vehicle id plus every offset location id, so guidance
				// calculations from or to any offset are listed as well.
				objectIds.AddRange(vehicle.OffsetLocations.Select(s=>s.Id));
				// existing is a deferred query: Any and AddRange each enumerate it, and each
				// enumeration creates new MenuItem objects.
				var existing = guidanceService.FindExistingGuidanceCalculationsFromOrTo(objectIds).Select(s => new MenuItem(s.Name, s.EditDialog));
				if (existing.Any()) {
					guidanceMenu.Children.AddRange(existing);
				}
				return guidanceMenu;
			}
		}

		public Projected2D MousePosition {
			get; set;
		}

		/// <summary>
		/// Opens the guidance wizard with the vehicle's guidance body preselected as the starting
		/// item.
		/// </summary>
		private IEnumerable<IResult> Track() {
	        var wizard = new Guidance.ViewModels.GuidanceWizardViewModel
	        {
		        SelectedFromItem = vehicle.GuidanceBody
	        };
	        yield return Show.ScreenDialog(wizard);
		}


		private IEnumerable<IResult> Edit() {
	        // Opens the vehicle configuration dialog with OK and Cancel; CanEdit allows it for
	        // supervisors only.
	        var editVehicle = new ConfigureVehicleViewModel(vehicle, DialogButtons.OkCancel);
	        yield return Show.ScreenDialog(editVehicle);
		}

		private bool CanEdit() => Common.Security.IsSupervisor;

		/// <summary>
		/// The yield break makes this an iterator, so ClearAllOffsetHistories runs only when the
		/// returned sequence is enumerated, not when ClearHistory is called.
		/// </summary>
		private IEnumerable<IResult> ClearHistory() {
			vehicle.ClearAllOffsetHistories();
			yield break;
		}

		private bool CanClearHistory() {
			return vehicle.OffsetLocations.FirstOrDefault(o => o.IsHistoryEnabled) != null;
		}
	}

}
