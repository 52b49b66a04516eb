/*
 * Connects an alarm service to the application shell: it loads the service's XML configuration,
 * adds ribbon buttons and a Setup explorer entry, and opens the alarm console when the service
 * asks for it. The lifecycle overrides run in pairs. Load and OnUnloaded create and dispose the
 * config serializer, OnLoaded and Unload add and remove a text item, and LoadWorkspace and Unload
 * subscribe and unsubscribe the console request handler. Console and status views are reused from
 * the active item's tools when they are present. Neither view is rebuilt from a saved layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Alarm.LocalizedResources;
using ElleVo.Alarm.ViewModels;
using ElleVo.BigTextView.Models;
using ElleVo.Common;
using ElleVo.Common.Exceptions;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.Alarm.Models
{
	[Export(typeof(IModule))]
	[ModuleMetadata(200)]
	class AlarmModule : ModuleBase, ILayoutItemFactory
	{
		#region Private Attributes
		private readonly AlarmService service;

		ConfigXmlSerializer configXmlSerializer;

		#region imported
		[Import]
		private IAlarmDatabaseService dataService;

		[Import]
		private ITextItemService textItemService;
		#endregion

		AlarmServiceTextItem alarmServiceTextItem;
		#endregion

		#region Constructor
		[ImportingConstructor]
		public AlarmModule(AlarmService service)
		{
			this.service = service;
		}
		#endregion

		#region overrides
		public override void Load()
		{
			// The serializer is kept in a field so OnUnloaded can dispose it, and the
			// configuration is read before service.Load runs.
			this.configXmlSerializer = new ConfigXmlSerializer(this.service, this.service, "AlarmService.xml", "AlarmService", null);
			this.configXmlSerializer.LoadConfig();

			this.service.Load();

			base.Load();
		}

		public override void OnLoaded()
		{
			this.service.OnLoaded();

			// The text item is only created when the imported service is present, and Unload
			// repeats the same check so it removes only what was added here.
			if (this.textItemService != null)
			{
				this.alarmServiceTextItem = new AlarmServiceTextItem(this.service);
				this.textItemService.Add(this.alarmServiceTextItem);
			}
			base.OnLoaded();
		}

		public override void Unload()
		{
			// Detaches the handler that LoadWorkspace attached, so a late request cannot open a
			// console during teardown.
			this.service.ShowAlarmConsoleRequested -= this.OnShowAlarmConsoleRequested;

			this.service.Unload();

			if (this.textItemService != null)
			{
				this.textItemService.Remove(this.alarmServiceTextItem);
				this.alarmServiceTextItem.Cleanup();
			}
			base.Unload();
		}

		public override void OnUnloaded()
		{
			this.service.OnUnloaded();
			this.configXmlSerializer.Dispose();

			base.OnUnloaded();
		}

		public override void LoadWorkspace()
		{
			// The triggered state is checked before subscribing, so an alarm raised before the
			// workspace loaded still opens the console.
			if (this.service.Triggered)
			{
				this.OnShowAlarmConsoleRequested(this, EventArgs.Empty);
			}

			this.service.ShowAlarmConsoleRequested += this.OnShowAlarmConsoleRequested;

			base.LoadWorkspace();
		}

		#endregion

		#region ILayoutItemFactory
		public ILayoutItem CreateLayoutItem(Type type, string contentId)
		{
			// Both alarm view types throw DoNotRestoreViewException, so a saved layout never
			// recreates them. Any other type gets null.
			if (type == typeof(AlarmConsoleViewModel))
			{
				throw new DoNotRestoreViewException();
			}
			if (type == typeof(AlarmStatusToolViewModel))
			{
				throw new DoNotRestoreViewException();
			}

			return null;
		}
		#endregion

		#region ModuleBase
		public override void Initialize()
		{
			base.Initialize();

			// One icon image is shared by all three ribbon buttons and their tooltips.
			var imageSource = new IconWarning().GetImageSource();
			// Ribbon
			if (Ribbon != null)
			{
				// Setup Configuration button
				var tabSetup = this.Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.Setup, ElleVo.Framework.LocalizedResources.Strings.ConfigureGroup);
				tabSetup.ControlDataCollection.Add(new ElleVo.Modules.Ribbon.Models.ButtonData()
				{
					Label = ElleVo.Alarm.LocalizedResources.Strings.Alarms,
					Command = new DelegateResultCommand(ShowSetupView, CanShowSetupView),
					SmallImageSource = imageSource,
					ToolTipTitle = ElleVo.Alarm.LocalizedResources.Strings.AlarmsConfiguration,
					ToolTipImageSource = imageSource,
					KeyTip = "A",
					Id = "alarmsConfigBtn"
				});

				//View Buttons
				var grupView = this.Ribbon.FindOrCreateGroup(ElleVo.Framework.LocalizedResources.Strings.View, ElleVo.Alarm.LocalizedResources.Strings.Alarms);
				grupView.ControlDataCollection.Add(new ElleVo.Modules.Ribbon.Models.ButtonData()
				{
					Label = ElleVo.Alarm.LocalizedResources.Strings.Console,
					Command = new DelegateResultCommand(ShowAlarmConsoleView, CanShowConsoleView),
					SmallImageSource = imageSource,
					ToolTipImageSource = imageSource,
					KeyTip = "AC",
					Id = "alarmsConsoleViewBtn"
				});
				grupView.ControlDataCollection.Add(new  ElleVo.Modules.Ribbon.Models.ButtonData()
				{
					Label = ElleVo.Alarm.LocalizedResources.Strings.Status,
					Command = new DelegateResultCommand(ShowAlarmStatusView, CanShowConsoleView),
					SmallImageSource = imageSource,
					ToolTipImageSource = imageSource,
					KeyTip = "AS",
					Id = "alarmsStatusViewBtn"
				});
			}

			// Explorer
			if (Explorer != null)
			{
				// First throws if no explorer item is named with the Setup string. This entry
				// builds its dialog with OkCancelApply, while the ribbon button uses OkCancel.
				Explorer.First(x => x.DisplayName == ElleVo.Framework.LocalizedResources.Strings.Setup)
					.Add(new ElleVo.Modules.Explorer.Models.ExplorerItem(ElleVo.Alarm.LocalizedResources.Strings.Alarms,
						() => new AlarmServiceViewModel(this.service, DialogButtons.OkCancelApply),
						null));
			}
		}
		#endregion

		#region show view
		private IEnumerable<IResult> ShowSetupView()
		{
			yield return Show.Screen(new AlarmServiceViewModel(this.service, DialogButtons.OkCancel));
		}
		/// <summary>
		/// The setup ribbon command is enabled only for supervisors.
		/// </summary>
		private static bool CanShowSetupView()
		{
			return Security.IsSupervisor;
		}

		private void OnShowAlarmConsoleRequested(object sender, EventArgs e)
		{
			// The request may come from the service's own thread, so the work is routed through
			// the application dispatcher before the shell is touched.
			System.Windows.Application.Current.Dispatcher.InvokeIfRequired(() =>
			{
				this.Shell.ShowTool(this.CreateAlarmConsoleViewModel());
			});
		}
		private IEnumerable<IResult> ShowAlarmConsoleView()
		{
			yield return Show.Tool(this.CreateAlarmConsoleViewModel());
		}
		private AlarmConsoleViewModel CreateAlarmConsoleViewModel()
		{
			// If no item is active, the null-conditional yields null and a new console view model
			// is created. Otherwise an existing console tool is reused rather than duplicated.
			var viewModel = this.Shell.ActiveItem?.Tools.OfType<AlarmConsoleViewModel>().FirstOrDefault();
			viewModel ??= new AlarmConsoleViewModel(this.service, this.dataService);

			return viewModel;
		}
		private static bool CanShowConsoleView()
		{
			return true;
		}

		private IEnumerable<IResult> ShowAlarmStatusView()
		{
			yield return Show.Tool(this.CreateAlarmStatusViewModel());
		}
		private AlarmStatusToolViewModel CreateAlarmStatusViewModel()
		{
			// Same reuse rule as the console: an existing status tool in the active item wins,
			// otherwise a new one wraps the service.
			var viewModel = this.Shell.ActiveItem?.Tools.OfType<AlarmStatusToolViewModel>().FirstOrDefault();
			viewModel ??= new AlarmStatusToolViewModel(this.service);

			return viewModel;
		}
		private static bool CanShowStatusView()
		{
			return true;
		}
		#endregion
	}
}
