/*
 * Groups one vehicle's outline, course arrow and offsets sub-layer into one map layer, refreshes
 * them on each state change, and fades the layer as the position ages. A state change recomputes
 * opacity, updates every entity layer and the offsets layer, then asks for a render. InvokeRender
 * queues a render on the dispatcher; while one is queued, further requests are only counted as
 * skipped. After more than 1000 state updates a diagnostic trace reports the render rate and
 * counts, then resets the counters. A config change recolours the shared brush in place and
 * renames the layer, and Dispose removes all three vehicle subscriptions.
 */
using System;
using ElleVo.Framework.Framework;
using ElleVo.Framework.Results;
using ElleVo.Maps;
using static ElleVo.Maps.Extensions;
using ElleVo.Maps.ViewModels;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Vehicles.Events;
using ElleVo.Vehicles.Models;
using System.Diagnostics;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Configuration;


using ElleVo.Common.Helpers;
using System.Xml.Linq;
using ElleVo.Vehicles;
using ElleVo.BigTextView.ViewModels;

namespace ElleVo.Vehicles.ViewModels {
	public class VehicleMapLayerViewModel: MapLayerViewModel {
		
		private static TimeSpan   UpdateInterval    = TimeSpan.FromMilliseconds(500);
		private readonly VehicleOffsetsMapLayerViewModel vehicleOffsetsMapLayerViewModel;
		private static double     MaxLayerOpacity = 1.0;
		private static double     MinOpacity = 0.2;
		private double            currentOpacity  = MaxLayerOpacity;
		private readonly IFileSyncService fileSyncService;
		/// <summary>
		/// This brush is passed to the offsets layer and recoloured in place, so holders of this
		/// instance see colour changes; the entity layers build their own brushes.
		/// </summary>
		private readonly SolidColorBrush  vehicleBrush;
	    private readonly IVehicleServiceSettings settings;
		private int    stateUpdateCount = 0;
        private DateTime lastReport;
        private bool pending =false;
        private int pendingCount = 0;
        private int actualRenderCount = 0;
        internal const string SerializationName = "Vehicle";

		public VehicleMapLayerViewModel(MapLayer mapLayer, Vehicle vehicle, IVehicleServiceSettings settings, IFileSyncService fileSyncService, XElement itemsXElement =null): base(mapLayer) {
			this.fileSyncService = fileSyncService;
	        this.Vehicle           = vehicle;
	        this.settings          = settings;
	        vehicleBrush           = new SolidColorBrush(vehicle.ObjectGraphics2D.Config.OutlineConfig.Color);
	        AddOutlineEntity(vehicle);
			AddVehicleVectorEntity(vehicle);
			// The offsets layer id is derived from the vehicle id, keeping it distinct from the
			// vehicle layer, which uses the vehicle id itself.
			var vehicleGuid = GuidUtility.Create(vehicle.Id, "OFFSETS");
			var layer = MapLayer.CreateMapLayer("Offsets", vehicleGuid);
			this.vehicleOffsetsMapLayerViewModel = new VehicleOffsetsMapLayerViewModel(layer, vehicle, vehicleBrush);
			AddMapLayerViewModel(vehicleOffsetsMapLayerViewModel);
			MapLayer.AddMapLayer(layer);
            // The vehicle events are subscribed last, after every sub-layer exists, because the
            // handlers update all of them.
            Vehicle.Aged					+= OnVehicleAged;
	        Vehicle.StateChanged			+= OnVehicleStateChanged;
	        Vehicle.ConfigChanged			+= OnVehicleConfigChanged;

        }

        private Vehicle Vehicle { get; }

        private void OnVehicleConfigChanged(object sender, System.EventArgs e)
        {
	        if (Vehicle.ObjectGraphics2D.Config.OutlineConfig.Color != vehicleBrush.Color) {
		        vehicleBrush.Color = Vehicle.ObjectGraphics2D.Config.OutlineConfig.Color;
	        }
	        Name = Vehicle.Name;
        }

        protected void OnVehicleStateChanged(object sender, System.EventArgs e) {
            stateUpdateCount++;
            // The report fires on the 1001st update, after which every counter starts over.
            if (stateUpdateCount > 1000)
            {
                var now = DateTime.Now;
                Trace.WriteLine($"{Vehicle.Name}: Map Update Rate: {actualRenderCount/(now-lastReport).TotalSeconds} Hz. State Updates: {stateUpdateCount} updates in {(now - lastReport).TotalSeconds}s. Rendered: {actualRenderCount}. Skipped:{pendingCount} ", "Diagnostics");
                stateUpdateCount = 0;
                lastReport = now;
                pendingCount = 0;
                actualRenderCount = 0;
            }
			// A missing position observation counts as TimeSpan.MaxValue, which CalculateOpacity
			// turns into opacity 0.
			currentOpacity = CalculateOpacity(Vehicle.BodyStateObs.Geographic2DObservation?.Age ?? TimeSpan.MaxValue);
            foreach (MapEntityLayerViewModel entityLayerViewModel in mapEntityLayerViewModels) {
				entityLayerViewModel.UpdateLayer();
			}
			vehicleOffsetsMapLayerViewModel.UpdateLayer();
			InvokeRender();
		}

        protected override void OnProjectionChanged(object sender, Common.Events.EventArgs<int> e)
        {

	        foreach (var viewModel in mapEntityLayerViewModels) {
		        viewModel.UpdateLayer();
	        }
	        InvokeRender();
        }
        
        private void InvokeRender() {
	        if (pending)
	        {
				pendingCount++;
				return;
	        }

	        actualRenderCount++;
	        pending = true;
	        // Opacity is applied just before rendering, on the dispatcher; the finally block
	        // clears pending whether Render succeeds or throws, so later requests are not blocked.
	        currentDispatcher.InvokeWithoutBlocking(() => {
		        try {
			        MapLayer.Opacity = currentOpacity;
			        MapLayer.Render();
		        }
		        catch { }
		        finally {
			        pending = false;
		        }
	        });
        }

		/// <summary>
		/// Under 5 s of age the result is 1.0, and at or above MaxDisplayAge it is 0; in between it
		/// falls linearly from 1.0 towards 0.2, rounded to two decimals. If MaxDisplayAge were 60
		/// s, an age of 30 s would give 1.0 - 0.8 * 0.5 = 0.6.
		/// </summary>
		private static double CalculateOpacity(TimeSpan age) {
			if (age < TimeSpan.FromSeconds(5)) {
				return MaxLayerOpacity;
			}
			if (age >= VehicleService.MaxDisplayAge) {
				return 0;
			}
			return Math.Round(MaxLayerOpacity - ((MaxLayerOpacity - MinOpacity) / VehicleService.MaxDisplayAge.Ticks) * age.Ticks, 2);
		}

		protected void OnVehicleAged(object sender, VehicleAgedEventArgs e) {
			var opacity = CalculateOpacity(e.Age);
			// The dispatcher is used only when the rounded opacity differs from the last value;
			// the queued action checks again and skips the layer if it already has that value.
			if (!opacity.EQ(currentOpacity)) {
				currentOpacity = opacity;
				currentDispatcher.InvokeWithoutBlocking(() => {
					if (opacity.EQ(MapLayer.Opacity)) {
						return;
					}
					MapLayer.Opacity = opacity;
				});
			}
		}
		
		private void AddOutlineEntity(Vehicle vehicle)
        {
	        var viewModel = VehicleMapEntityLayerViewModelBase.Create(CreateEntityLayer("Outline", vehicle.Id), vehicle, fileSyncService);
	        // The factory returns null for a null vehicle, so the layer is added only when one was
	        // built.
	        if (viewModel != null)
	        {
		        AddMapEntityLayerViewModel(viewModel);
	        }
        }

        private void AddVehicleVectorEntity(Vehicle vehicle) {
	        // The CMG entity layer id is derived from the vehicle id, so it does not clash with
	        // the outline layer, which uses the vehicle id itself.
	        var viewModel = new VehicleVectorMapEntityLayerViewModel(CreateEntityLayer("CMG", GuidUtility.Create(vehicle.Id, "CMG")), vehicle, this.settings, fileSyncService);
	        AddMapEntityLayerViewModel(viewModel);
		}

        public override XName XName => SerializationName;


        /// <summary>
        /// The offsets layer view model is disposed explicitly before the base cleanup.
        /// </summary>
        public override void Dispose() {
			Vehicle.Aged				-= OnVehicleAged;
			Vehicle.StateChanged   -= OnVehicleStateChanged;
			Vehicle.ConfigChanged  -= OnVehicleConfigChanged;
			vehicleOffsetsMapLayerViewModel.Dispose();
			base.Dispose();
		}
	}
}
