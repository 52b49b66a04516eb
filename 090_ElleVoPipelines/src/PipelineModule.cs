/*
 * Turns the pipeline and pipe tally services into user-facing features: Load loads both services
 * and builds the map, 3D map, 3Dx map, guidance and tally view models from them, and OnUnloaded
 * disposes those view models. Initialize adds three ribbon buttons (pipeline configuration, route
 * calculator, cut to length) and two Data explorer entries. Each button's command runs one of the
 * coroutine methods at the end, which yields a single dialog or window result. The view model
 * fields are the only state shared between Load and OnUnloaded.
 */
using System;
using Caliburn.Micro;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.ResourceLibrary.fa;
using ElleVo.NavViewCore.Routes.ViewModels;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Pipelines.Models;
using ElleVo.Pipelines.ViewModels;

namespace ElleVo.Pipelines
{
	/// <summary>
	/// MEF exports this as an IModule, so the host discovers it and fills the [Import] fields after
	/// construction.
	/// </summary>
	[Export(typeof (IModule))]
	[ModuleMetadata(150)]
	public class PipelineModule : ModuleBase
	{
		#region Private Members

		/// <summary>
		/// Injected by MEF after the constructor runs, so it is still null inside the constructor.
		/// </summary>
		[Import]
		IPipelineService pipelineService;

		[Import]
		IPipeTallyService pipeTallyService;

		/// <summary>
		/// Each of these five fields is set only by Load and stays null if its constructor threw.
		/// </summary>
		private PipelinesMapCollectionViewModel mapCollectionViewModel;
		private PipeTalliesMapCollectionViewModel tallyMapCollectionViewModel;
		private PipelineMap3DCollectionViewModel map3dCollectionViewModel;
		private PipelinesMap3DxCollectionViewModel map3dxCollectionViewModel;
		private PipelinesGuidanceViewModel guidanceViewModel;

		#endregion

		#region Constructors

		/// <summary>
		/// Non-public parameterless constructor for MEF to call; it does no work because the
		/// imports are not set yet.
		/// </summary>
		PipelineModule() { }

		#endregion

		#region ModuleBase Overrides

		public override void Load()
		{
			// Everything here depends on pipelineService being imported; if it is null, neither
			// service is loaded and every view model field stays null.
			if (pipelineService != null)
			{
				// The services are loaded before any view model is built, so each view model is
				// constructed over data that has already been read.
				pipelineService.Load();
				pipeTallyService.Load();

				// Each view model is built in its own try block, so one failing constructor is
				// logged to Trace and does not stop the rest from being built.
				try
				{
					mapCollectionViewModel = new PipelinesMapCollectionViewModel(pipelineService);
				}
				catch
				{
					System.Diagnostics.Trace.WriteLine("Failed to load pipeline maps");
				}

				try
				{
					map3dCollectionViewModel = new PipelineMap3DCollectionViewModel(pipelineService);
				}
				catch
				{
					System.Diagnostics.Trace.WriteLine("Failed to load pipeline 3d maps");
				}

				try
				{
					map3dxCollectionViewModel = new PipelinesMap3DxCollectionViewModel(pipelineService);
				}
				catch
				{
					System.Diagnostics.Trace.WriteLine("Failed to load pipeline 3dx maps");
				}

				try
				{
					guidanceViewModel = new PipelinesGuidanceViewModel(pipelineService);
				}
				catch
				{
					System.Diagnostics.Trace.WriteLine("Failed to load pipeline guidance");
				}

				try
				{
					tallyMapCollectionViewModel = new PipeTalliesMapCollectionViewModel(pipeTallyService);
				}
				catch
				{
					System.Diagnostics.Trace.WriteLine("Failed to load pipe tally maps");
				}
			}
		}

		public override void OnLoaded()
		{
			// Passed on to the tally service; unlike Load, this call does not check for a null
			// service.
			pipeTallyService.OnLoaded();
		}

		public override void Unload()
		{
		}

		/// <summary>
		/// Disposes each view model that was built in Load; one that failed to build stays null and
		/// is skipped.
		/// </summary>
		public override void OnUnloaded()
		{
			if (pipelineService != null)
			{
				mapCollectionViewModel?.Dispose();
				map3dCollectionViewModel?.Dispose();
				map3dxCollectionViewModel?.Dispose();
				guidanceViewModel?.Dispose();
				tallyMapCollectionViewModel?.Dispose();
			}
		}

		public override void Initialize()
		{
			if (Ribbon != null)
			{
				#region ribbon
				//Home/Files
				var filesGroup = Ribbon.FindOrCreateGroup(Strings.Home, Strings.FilesGroup, 0);

				// A pack URI that loads the 16x16 PNG from the ElleVo.ResourceLibrary assembly's
				// resources; the same image serves as both the small icon and the tooltip image.
				var pipelineImage =
					new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Pipeline.png"));
				// The command pairs a coroutine that yields IResult values with a can-execute
				// check; the check always returns true, so the button is always enabled.
				filesGroup.ControlDataCollection.Add(new Modules.Ribbon.Models.ButtonData
				{
					Label = "Pipelines",
					Command = new DelegateResultCommand(ConfigurePipelines, CanConfigurePipelines),
					SmallImageSource = pipelineImage,
					ToolTipTitle = "Pipelines Configuration",
					ToolTipDescription = "Configure working pipelines.",
					ToolTipImageSource = pipelineImage,
					KeyTip = "P",
					Id = "pipelinesConfigBtn"
				});

				//Home/Utilities
				var rulerImage = new IconMath().GetImageSource();
				// The group is looked up or created on the Home tab, so repeated calls reuse an
				// existing Utilities group.
				var utilsGroup = Ribbon.FindOrCreateGroup(Strings.Home, Strings.UtilitiesGroup, 0);

				utilsGroup.ControlDataCollection.Add(new Modules.Ribbon.Models.ButtonData
				{
					Label = "Route Calculator",
					Command = new DelegateResultCommand(ShowRouteCalcTool, CanShowRouteCalcTool),
					SmallImageSource = rulerImage,
					ToolTipTitle = "Position to KP Conversion",
					ToolTipDescription = "Calculate KP and offline from station",
					ToolTipImageSource = rulerImage,
					KeyTip = "R",
					Id = "routeCalcBtn"
				});

				// A 16-pixel black scissors glyph drawn from the FontAwesome icon font.
				var rulerLinesImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.Scissors, Brushes.Black, 16);
				utilsGroup.ControlDataCollection.Add(new Modules.Ribbon.Models.ButtonData
				{
					Label = "Cut to Length",
					Command = new DelegateResultCommand(ShowCutToLengthTool, CanShowCutToLengthTool),
					SmallImageSource = rulerLinesImage,
					ToolTipTitle = "Position to KP with cut to length",
					ToolTipDescription = "Calculate KP and offline from station",
					ToolTipImageSource = new IconMath().GetImageSource(),
					KeyTip = "C",
					Id = "routeCutLengthBtn"
				});

				#endregion
			}

			if (Explorer != null)
			{
				// LINQ First throws InvalidOperationException if no explorer item has the Data
				// display name, so that item must exist before Initialize runs.
				Explorer.First(x => x.DisplayName == Strings.Data)
					.Add(new PipelinesExplorerItem(this.pipelineService));

				// The lambda delays building the tally view model until ExplorerItem calls it, and
				// each call builds a new one with OK and Cancel buttons.
				Explorer.First(s => s.DisplayName == Strings.Data)
					.Add(new ExplorerItem("Pipe Tallies", () => new PipeTalliesViewModel(pipeTallyService, pipelineService, DialogButtons.Cancel | DialogButtons.Ok), null));
			}
		}

		#endregion

		#region Mission Control Tools

		private IEnumerable<IResult> ConfigurePipelines()
		{
			// The dialog offers Apply as well as OK and Cancel.
			var pllVm = new PipelinesViewModel(pipelineService, DialogButtons.Cancel | DialogButtons.Ok | DialogButtons.Apply);

			// The dialog width follows its content, while its height is set from the main window.
			var dialogParams = new Dictionary<String, Object>() { 
					{ "ShowInTaskbar", true },
					{ "Owner", Application.Current.MainWindow },
					{ "ResizeMode", ResizeMode.CanResize },
					{ "SizeToContent", SizeToContent.Width },
					{ "Height", Application.Current?.MainWindow?.ActualHeight * 0.6 }
				};

			yield return Show.Screen(pllVm, null, dialogParams);
		}

		private bool CanConfigurePipelines()
		{
			return true;
		}

		private IEnumerable<IResult> ShowRouteCalcTool()
		{
			// A factory method creates the route tool view model; Topmost asks for the tool window
			// to stay above other windows.
			yield return Show.Window(RouteStationToolViewModel.Create(), null, new Dictionary<string, object>
				{
					{ "Topmost", true}
				});
		}

		private bool CanShowRouteCalcTool()
		{
			return true;
		}

		private IEnumerable<IResult> ShowCutToLengthTool()
		{
			// Each click creates a new tool view model, so no state carries over from an earlier
			// window.
			yield return Show.Window(new CutToLengthToolViewModel(), null, new Dictionary<string, object>
				{
					{ "Topmost", true}
				});
		}

		private bool CanShowCutToLengthTool()
		{
			return true;
		}

		#endregion
	}
}
