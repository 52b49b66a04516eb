/*
 * Backs the route export dialog: the user picks a route, an optional reference route, a direction,
 * a KP range and offsets, and the view model keeps a list of export nodes in step with those
 * choices. Each setter that affects the output calls UpdateExportNodes, which replaces the list
 * through ExportHelper.GenerateExportNodes, and then raises change notifications for the waypoint
 * count and the export tooltip. Changing the route, the reference route or the direction first
 * resets the KP range from the route's segments. ExportCommand passes the nodes to
 * RouteExport.ExportRoute under a progress dialog, and OkCommand copies the chosen CRS back to the
 * device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.IO.RouteExport.ViewModels
{
	class ConfigureViewModel : ViewModelBase
	{
		private RouteExport device;
		private Route selectedRoute;
		private bool exportInReverse;
		private Length layback;
		private Length midOrdinate;
		private Length runIn;
		private Length runOut;
		private Length startingKp;
		private Length endingKp;

		private bool useReferenceRoute;
		private Route selectedReferenceRoute;
		private bool createPipeline;
		/// <summary>
		/// Replaced as a whole on every change rather than edited; NumberOfWaypoints, CanExport and
		/// the export read it.
		/// </summary>
		private List<ExportNode> exportNodes;

		private RelayCommand exportCommand;
		private RelayCommand okCommand;

		public ConfigureViewModel(RouteExport device)
		{
			// Assigning through the Device property also picks the dialog's initial output CRS.
			Device = device;

			selectedRoute = null;
			exportInReverse = false;
			useReferenceRoute = false;
			selectedReferenceRoute = null;
			startingKp = Length.FromDistance(0);
			layback = Length.FromDistance(0);
			midOrdinate = Length.FromMetres(0);
			runIn = Length.FromDistance(0);
			runOut = Length.FromDistance(0);
			createPipeline = false;
			exportNodes = new List<ExportNode>();
		}
		private RouteExport Device
		{
			get { return device; }
			set
			{
				// The CRS is looked up by code in AvailableGeographicCRSs so the selection matches
				// an item of that list; a device without a CRS starts at WGS84, and an unmatched
				// code gives null.
				if (device != value)
				{
					device = value;
					if (device.Geographic2DCrs != null)
						Geographic2DCrs = AvailableGeographicCRSs.FirstOrDefault(t => t.CrsCode == device.Geographic2DCrs.CrsCode);
					else
						Geographic2DCrs = Geodesy.Instance.WGS84;
				}
			}
		}

		#region ROUTE

		public BindableCollection<Route> Routes
		{
			get
			{
				// Rebuilt on every read from all registered IRouteProvider services, so the list
				// reflects the providers' current routes.
				var availableRoutes = IoC.GetAll<IRouteProvider>();
				var routeList = new BindableCollection<Route>();
				foreach (var item in availableRoutes)
				{
					routeList.AddRange(item.Routes);
				}
				return routeList;
			}
		}

		public BindableCollection<Route> ReferenceRoutes
		{
			get
			{
				var availableRoutes = IoC.GetAll<IRouteProvider>();
				var routeList = new BindableCollection<Route>();
				foreach (var item in availableRoutes)
				{
					routeList.AddRange(item.Routes);
				}
				// The main route is taken out of the reference choices; if none remain, reading
				// this property switches reference mode off as a side effect.
				routeList.Remove(selectedRoute);
				if (routeList.Count == 0)
					UseReferenceRoute = false;
				return routeList;
			}
		}

		public Route SelectedRoute
		{
			get { return selectedRoute; }
			set
			{
				if (value != selectedRoute)
				{
					selectedRoute = value;
					// In reference mode the KP range belongs to the reference route, so a new main
					// route leaves it alone.
					if (!useReferenceRoute)
						UpdateStartingEndingKps(selectedRoute);
					UpdateExportNodes();

					OnPropertyChanged("SelectedRoute");
					OnPropertyChanged("NumberOfWaypoints");
					OnPropertyChanged("IsRouteSelected");
					OnPropertyChanged("StartingKp");
					OnPropertyChanged("EndingKp");

					OnPropertyChanged("ReferenceRoutes");   // Exclude currently selected route from available reference routes
					OnPropertyChanged("CanUseReferenceRoute");  // RefRoutes>0
					OnPropertyChanged("ExportButtonToolTip");
				}
			}
		}

		public Route SelectedReferenceRoute
		{
			get { return selectedReferenceRoute; }
			set
			{
				if (value != selectedReferenceRoute)
				{
					selectedReferenceRoute = value;
					// The KP range is reset from the reference route before the nodes are rebuilt,
					// because the nodes are cut to that range.
					UpdateStartingEndingKps(selectedReferenceRoute);
					UpdateExportNodes();

					OnPropertyChanged("SelectedReferenceRoute");
					OnPropertyChanged("NumberOfWaypoints");
					OnPropertyChanged("StartingKp");
					OnPropertyChanged("EndingKp");
					OnPropertyChanged("ExportButtonToolTip");
				}
			}
		}

		public Length StartingKp
		{
			get { return startingKp; }
			set
			{
				if (value != startingKp)
				{
					startingKp = value;
					// A KP typed by the user stays until a change of route, reference route or
					// direction recomputes the range.
					UpdateExportNodes();
					OnPropertyChanged("StartingKp");
					OnPropertyChanged("NumberOfWaypoints");
					OnPropertyChanged("ExportButtonToolTip");
				}
			}
		}

		public Length EndingKp
		{
			get { return endingKp; }
			set
			{
				if (value != endingKp)
				{
					endingKp = value;
					UpdateExportNodes();
					OnPropertyChanged("EndingKp");
					OnPropertyChanged("NumberOfWaypoints");
					OnPropertyChanged("ExportButtonToolTip");
				}
			}
		}

		public bool ExportInReverse
		{
			get { return exportInReverse; }
			set
			{
				if (value != exportInReverse)
				{
					// Reversing changes which end of the route the stations count from, so the KP
					// range is recomputed before the nodes.
					exportInReverse = value;
					// Calculate the starting and ending station values
					UpdateStartingEndingKps(useReferenceRoute ? selectedReferenceRoute : selectedRoute);
					UpdateExportNodes();
					OnPropertyChanged("StartingKp");
					OnPropertyChanged("EndingKp");
					OnPropertyChanged("ExportInReverse");

					OnPropertyChanged("NumberOfWaypoints");
					OnPropertyChanged("ExportButtonToolTip");
				}
			}
		}

		public bool UseReferenceRoute
		{
			get { return useReferenceRoute; }
			set
			{
				if (value != useReferenceRoute)
				{
					useReferenceRoute = value;
					// With no reference route chosen there is nothing to recompute, so only the
					// flag change is announced.
					if (selectedReferenceRoute != null)
					{
						UpdateStartingEndingKps(selectedReferenceRoute);
						UpdateExportNodes();
						OnPropertyChanged("StartingKp");
						OnPropertyChanged("EndingKp");
						OnPropertyChanged("NumberOfWaypoints");
						OnPropertyChanged("ExportButtonToolTip");
					}
					OnPropertyChanged("UseReferenceRoute");
				}
			}
		}

		/// <summary>
		/// Reading ReferenceRoutes here can clear UseReferenceRoute when no other route exists.
		/// </summary>
		public bool CanUseReferenceRoute { get { return (SelectedRoute != null) && (ReferenceRoutes.Count > 0); } }

		public Length Layback
		{
			get { return layback; }
			set
			{
				// Out-of-range input is clamped rather than rejected, e.g. 12000 becomes 10000;
				// unlike the KP setters there is no equality check, so every assignment rebuilds
				// the nodes.
				layback = MathHelpers.Clamp(value, Length.FromDistance(0), Length.FromDistance(10000));   // Arbitrary "large" value
				UpdateExportNodes();
				OnPropertyChanged("Layback");
				OnPropertyChanged("NumberOfWaypoints");
				OnPropertyChanged("ExportButtonToolTip");
			}
		}

		public Length MidOrdinate
		{
			get { return midOrdinate; }
			set
			{
				// Same clamp pattern with an upper bound of 10, e.g. 25 becomes 10.
				midOrdinate = MathHelpers.Clamp(value, Length.FromDistance(0), Length.FromDistance(10));  // Arbitrary "large" value
				UpdateExportNodes();
				OnPropertyChanged("MidOrdinate");
				OnPropertyChanged("NumberOfWaypoints");
				OnPropertyChanged("ExportButtonToolTip");
			}
		}

		public Length RunIn
		{
			get { return runIn; }
			set
			{
				// Run-in and run-out share a 0 to 5000 clamp.
				runIn = MathHelpers.Clamp(value, Length.FromDistance(0), Length.FromDistance(5000));    // Arbitrary "large" value
				UpdateExportNodes();
				OnPropertyChanged("RunIn");
				OnPropertyChanged("NumberOfWaypoints");
				OnPropertyChanged("ExportButtonToolTip");
			}
		}

		public Length RunOut
		{
			get { return runOut; }
			set
			{
				runOut = MathHelpers.Clamp(value, Length.FromDistance(0), Length.FromDistance(5000));  // Arbitrary "large" value
				UpdateExportNodes();
				OnPropertyChanged("RunOut");
				OnPropertyChanged("NumberOfWaypoints");
				OnPropertyChanged("ExportButtonToolTip");
			}
		}

		public bool CreatePipeline
		{
			get { return createPipeline; }
			set
			{
				if (value != createPipeline)
					createPipeline = value;
			}
		}

		#endregion ROUTEs

		public bool IsRouteSelected { get { return (selectedRoute != null); } }

		public int NumberOfWaypoints
		{
			get
			{
				if (exportNodes == null)
					return 0;
				return exportNodes.Count;
			}
			// Assignments are ignored; the count only follows exportNodes.
			set { }
		}

		// Output - Geographic2D CRS
		public IEnumerable<IGeographic2DCrs> AvailableGeographicCRSs { get { return Geodesy.Instance.Geographic2DSystems; } }
		/// <summary>
		/// Holds the dialog's pending choice, which reaches the device only in OnOk.
		/// </summary>
		public IGeographic2DCrs Geographic2DCrs { get; set; }

		/// <summary>
		/// Uses the first segment's start station and the last segment's end station in the chosen
		/// direction, e.g. segments 0 to 1200 and 1200 to 3500 give 0 and 3500; it writes the
		/// fields directly, so callers raise the StartingKp and EndingKp notifications.
		/// </summary>
		private void UpdateStartingEndingKps(Route route)
		{
			if (exportInReverse)
			{
				var reverseSegments = route.GetReverseSegments(Geodesy.Instance.Working, false, false);  // not removeIntermediates, not mergeIntermediates
				startingKp = reverseSegments.FirstOrDefault().StationAtStart;
				endingKp = reverseSegments.LastOrDefault().StationAtEnd;
			}
			else
			{
				var forwardSegments = route.GetForwardSegments(Geodesy.Instance.Working, false, false);  // not removeIntermediates, not mergeIntermediates
				startingKp = forwardSegments.FirstOrDefault().StationAtStart;
				endingKp = forwardSegments.LastOrDefault().StationAtEnd;
			}
		}

		private void UpdateExportNodes()
		{
			if (exportNodes != null)
			{
				exportNodes.Clear();
				exportNodes = null;
			}
			// The reference route is passed only in reference mode; otherwise null goes in its
			// place.
			exportNodes = ExportHelper.GenerateExportNodes(SelectedRoute, useReferenceRoute ? SelectedReferenceRoute : null, exportInReverse, StartingKp, EndingKp, Layback, MidOrdinate, RunIn, RunOut, false);
		}

		#region EXPORT COMMAND

		public ICommand ExportCommand
		{
			get
			{
				if (exportCommand == null)
				{
					exportCommand = new RelayCommand(
						param => ExportRoute(),
						param => CanExport()
						);
				}
				return exportCommand;
			}
		}

		private bool CanExport()
		{
			// ExportButtonToolTip tests these same three conditions to explain a disabled button.
			return IsRouteSelected && exportNodes != null && Device.IoStrategy.IOChannel.IsOpen;
		}

		public Task ExportRoute()
		{
			return DoExportRoute();
		}

		private async Task DoExportRoute()
		{
			// The token source is passed to both the progress dialog and AsyncRun and is kept
			// alive until the awaited run ends.
			using (var cts = new System.Threading.CancellationTokenSource())
			{
				var progress = new ProgressDialogViewModel("Exporting", false, cts, window => window.Height = 300);
				await Services.AsyncRun("Exporting", System.Windows.Application.Current.MainWindow, progress, cts,
					(p, ct) => { return Device.ExportRoute(SelectedRoute.Name, exportNodes, (c) => c, p, ct); });
			}
		}

		public string ExportButtonToolTip
		{
			get
			{
				if (!CanExport())
				{
					if (!Device.IoStrategy.IOChannel.IsOpen)
					{
						// A closed channel backed by a FileAdapter gets a message about file
						// writing instead of the port message.
						if (Device.IoStrategy.IOChannel.StreamResource is FileAdapter)
							return "Export disabled: Writing to file is not enabled.";
						else
							return "Export disabled: Output port not valid//active.";
					}
					else if (!IsRouteSelected)
						return "Export disabled: Route must be selected.";
					else
						return "Export disabled: Selected route has no nodes as configured.";
				}

				return "Click to export selected route as configured";
			}
		}

		#endregion EXPORT COMMAND

		#region OK BUTTON

		public ICommand OkCommand
		{
			get
			{
				if (okCommand == null)
				{
					okCommand = new RelayCommand(
						param => OnOk(),
						param => true
						);
				}
				return okCommand;
			}
		}

		private void OnOk()
		{
			// The device's setter moves its Removing handler, so it is only called when the choice
			// differs.
			if (device.Geographic2DCrs != Geographic2DCrs)
				device.Geographic2DCrs = Geographic2DCrs;

			// A true dialog result is what makes MainViewModel save the device.
			DialogResult = true;
		}

		#endregion OK BUTTON
	} // class ConfigureViewModel
}
