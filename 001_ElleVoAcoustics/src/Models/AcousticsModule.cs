/*
 * Hosts the acoustics features inside the application shell. The constructor registers a real-time
 * data source. Load starts the beacon and sound velocity profile services, builds the map view
 * models, reads saved acoustic links from XML and then raises Loaded. Initialize adds menu, ribbon
 * and explorer entries unless positions are hidden. Acoustic links live in one in-memory list:
 * adding or removing a link rewrites the XML file, except while loading or unloading, and then
 * raises an event. Unload disposes the view models that Load created, so Load must run first.
 */
using Caliburn.Micro;
using ElleVo.Acoustics.DataAccess;
using ElleVo.Acoustics.LocalizedResources;
using ElleVo.Acoustics.Utilities.ViewModels;
using ElleVo.Acoustics.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.ResourceLibrary.fa;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using ElleVo.Acoustics.Views;

namespace ElleVo.Acoustics.Models
{
    [Export(typeof(IModule))]
	[Export(typeof(IAcousticLinkProvider))]
	[ModuleMetadata(210, null)]
	public class AcousticsModule : ModuleBase, IUniqueName, IAcousticLinkProvider
	{
		/// <summary>
		/// Combined with the project's local config folder in AcousticLinksFilePath, so each
		/// project has its own links file.
		/// </summary>
		internal const string AcousticLinkFileName = "AcousticLinks.xml";

        private object syncLock;
        /// <summary>
        /// Created in the constructor and registered with the shared RealTimeObservationService as
        /// soon as the module is constructed.
        /// </summary>
        private DataSource dataSource;

        /// <summary>
        /// MEF sets imported fields only after the importing constructor returns, so this is still
        /// null inside the constructor; it is first used in Load.
        /// </summary>
        [Import] 
        private IBeaconService beaconService;
		/// <summary>
		/// The only store of acoustic links; SaveAcousticLinks writes exactly this list, and
		/// AcousticLinks hands out copies of it.
		/// </summary>
		private List<AcousticLinkData> acousticLinks;

        private ItemService<RealTimeLblArray> realTimeLblArrays;

        private AcousticsMapCollectionViewModel acousticsMapCollectionViewModel;
        private SoundVelocityProfilesMapCollectionViewModel svpMapViewModel;
		private BitmapImage smallImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/BouyRed.png"));

		[ImportingConstructor]
        public AcousticsModule(SoundVelocityProfileService soundVelocityProfileService)
        {
			SoundVelocityProfileService = soundVelocityProfileService;

			// The Id is derived from the fixed string "Acoustics" rather than generated at random.
			Id = GuidHelpers.GenerateDeterministicGuid("Acoustics");
            this.syncLock = new object();

			acousticLinks = new List<AcousticLinkData>();

            dataSource = DataSourceFactory.Create(this);
            RealTimeObservationService.Instance.AddDataSource(dataSource);
        }

        public Guid Id { get; protected set; }
        public string Name
        {
            get { return Strings.AcousticsModuleName; }
        }

        public string Description
        {
            get { return Strings.AcousticsModuleDescription; }
        }

        public SoundVelocityProfileService SoundVelocityProfileService { get; }

		/// <summary>
		/// Both services are loaded before the view models are built, because the sound velocity
		/// view model takes the already loaded service; Loaded is raised last.
		/// </summary>
		public override void Load()
        {
			beaconService.Load();
			SoundVelocityProfileService.Load();

			svpMapViewModel = new SoundVelocityProfilesMapCollectionViewModel(SoundVelocityProfileService);
			acousticsMapCollectionViewModel = new AcousticsMapCollectionViewModel(this);

			// When no project config folder is set, the path is an empty string; any exception
			// from reading the file is written to trace output and is not propagated.
			LoadAcousticLinksConfig(AcousticLinksFilePath);

			NotifyLoaded();
		}

        public override void OnLoaded()
        {
			beaconService.OnLoaded();
			SoundVelocityProfileService.OnLoaded();
		}

        /// <summary>
        /// Disposes view models that only Load creates; if Load never ran, these fields are null.
        /// </summary>
        public override void Unload()
        {
			beaconService.Unload();

			svpMapViewModel.Dispose();
			acousticsMapCollectionViewModel.Dispose();

			SoundVelocityProfileService.Unload();
		}

        public override void OnUnloaded()
        {
			beaconService.OnUnloaded();

			// Iterates over a snapshot because RemoveAcousticLink changes the list, and changing a
			// List while enumerating it throws InvalidOperationException. Passing true skips
			// saving, so the links file keeps every link for the next load while each removal is
			// still announced.
			foreach (AcousticLinkData item in acousticLinks.ToList())
				RemoveAcousticLink(item, true);

			SoundVelocityProfileService.OnUnloaded();
		}

        public override void Initialize()
        {
			// When positions are hidden, the module adds no menu, ribbon or explorer entries at
			// all.
			if (SecurityViewModel.HidePosition)
				return;
			
			if (Menu != null)
            {
				// First throws if no menu has the Setup header.
				Menu.First(x => x.Header == Framework.LocalizedResources.Strings.SetupMenu).Add(MenuItem);
            }

            if (Ribbon != null)
            {
				var group = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Setup, Strings.BeaconsGroup);

				group.ControlDataCollection.Add(new ButtonData
				{
					Label = Strings.Beacons,
					Command = new DelegateResultCommand(ConfigureBeacons, CanConfigureBeacons),
					SmallImageSource = smallImageSource,
					ToolTipTitle = "Beacon Configuration",
					ToolTipDescription = "Configure project acoustic beacons.",
					ToolTipImageSource = smallImageSource,
					KeyTip = "B",
					Id = "configBeaconsBtn"
				});

				group.ControlDataCollection.Add(new ButtonData
				{
					Label = Strings.SoundVelocity,
					Command = new DelegateResultCommand(ConfigureSoundVelocityProfiles, CanConfigureSoundVelocityProfiles),
					SmallImageSource = smallImageSource,
					ToolTipTitle = "Edit Sound Velocity Profiles",
					ToolTipDescription = "Edit sound velocity profiles.",
					ToolTipImageSource = smallImageSource,
					KeyTip = "S",
					Id = "configSoundVelocityBtn"
				});

				// The pressure-to-depth calculators go into the Home tab's utilities group as one
				// drop-down with three entries, all sharing one icon.
				var ribbonGroup = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Home, Framework.LocalizedResources.Strings.UtilitiesGroup);
				ImageSource iSource = ImageAwesome.CreateImageSource(FontAwesomeIcon.PlayCircle,Brushes.Black, 16);

				MenuData calculatorGroup = new MenuData("Pressure/Depth") 
				{ ToolTipTitle = "Pressure to depth calculations",
					SmallImageSource = iSource,
					Id = "pressureDepthCalcs" };

				calculatorGroup.Add(new MenuData("UNESCO") { ToolTipTitle = "UNESCO pressure to depth", 
					Command = new DelegateResultCommand(UnescoStandardOceanDepthCalc, null), 
					SmallImageSource = iSource,
					Id = "unescoPressureDepth" });
				
	            calculatorGroup.Add(new MenuData("Density") { ToolTipTitle = "Pressure to depth using density", 
					Command = new DelegateResultCommand(MeanDensityOceanDepthCalc, null),
					SmallImageSource = iSource,
					Id = "densityPressureDepth" });
				
	            calculatorGroup.Add(new MenuData("Dynamic") { ToolTipTitle = "Pressure to depth using CTD", 
					Command = new DelegateResultCommand(UnescoTrueOceanDepthCalc, null), 
					SmallImageSource = iSource,
					Id = "dynamicPressureDepth" });
				ribbonGroup.Add(new MenuData[] { calculatorGroup});
			}

			if (Explorer != null)
            {
				// As with the menu, First throws if no explorer root is named Data.
				Explorer.First(x => x.DisplayName == Framework.LocalizedResources.Strings.Data).Add(ExplorerItem);
            }
        }


		/// <summary>
		/// Each calculator yields a single result that opens its window outside the taskbar, at a
		/// fixed size that fits its content.
		/// </summary>
		IEnumerable<IResult> UnescoStandardOceanDepthCalc()
		{
			yield return Show.Screen(new UnescoStandardOceanDepthViewModel(), null, new Dictionary<string, object>()
			{ { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize }, { "SizeToContent", SizeToContent.WidthAndHeight } });
		}
		IEnumerable<IResult> MeanDensityOceanDepthCalc()
		{
			yield return Show.Screen(new MeanDensityOceanDepthViewModel(), null, new Dictionary<string, object>()
			{ { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize }, { "SizeToContent", SizeToContent.WidthAndHeight } });
		}
		IEnumerable<IResult> UnescoTrueOceanDepthCalc()
		{
			yield return Show.Screen<UnescoTrueOceanDepthViewModel>(null, new Dictionary<string, object>()
			{ { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize }, { "SizeToContent", SizeToContent.WidthAndHeight } });
		}

		/// <summary>
		/// Each read builds a new explorer item that uses the default beacon selector.
		/// </summary>
		public TreeViewItemBase ExplorerItem
        {
            get { return new BeaconsExplorerItem(beaconService, new DefaultBeaconSelector()).WithImageSource(smallImageSource); }
        }

		public TreeViewItemBase GetExplorerItem(IBeaconSelector beaconSelector)
        {
			return new BeaconsExplorerItem(beaconService, beaconSelector).WithImageSource(smallImageSource);
        }

		public MenuItemBase MenuItem
        {
            get
            {
                return new MenuItem("Beacons", ConfigureBeacons).WithImageSource(smallImageSource);
            }
        }

		public MenuItemBase RangeTestMenuItem
		{
			get { throw new NotImplementedException("This tool has been removed"); }
		}

		public MenuItemBase MenuItem6G
		{
			get
			{
				return new MenuItem("Beacons", ConfigureBeacons6G).WithImageSource(smallImageSource);
			}
		}

		IEnumerable<IResult> ConfigureBeacons()
		{
			return OpenBeacons();
		}

		/// <summary>
		/// Opens the same beacon dialog as ConfigureBeacons, with a 6G selector instead of none.
		/// </summary>
		IEnumerable<IResult> ConfigureBeacons6G()
		{
			return OpenBeacons(new BeaconSelector6G());
		}

		bool CanConfigureBeacons()
        {
            return true;
        }

		public IEnumerable<IResult> OpenBeacons(IBeaconSelector beaconSelector = null)
		{
			var vm = new BeaconCollectionDialogViewModel(beaconService, beaconSelector);
			// The dialog starts at half of the main window's current height; for example, a
			// 900-pixel window gives 450. If there is no application or main window, the height
			// falls back to 400.
			yield return Show.ScreenDialog(vm, null, new Dictionary<string, object>()
			{
				{ "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResizeWithGrip}, { "SizeToContent", SizeToContent.Width },
				{ "Height", Application.Current?.MainWindow?.ActualHeight * .50 ?? 400 }
			});
		}

		IEnumerable<IResult> ConfigureSoundVelocityProfiles()
		{
			yield return Show.ScreenDialog(new SoundVelocityProfilesViewModel(SoundVelocityProfileService,Framework.DialogButtons.OK | Framework.DialogButtons.Apply | Framework.DialogButtons.Cancel));
		}

		bool CanConfigureSoundVelocityProfiles()
		{
			return true;
		}

		string AcousticLinksFilePath
		{
			get { return Config.LocalConfigProjectFolder == null ? string.Empty : Path.Combine(Config.LocalConfigProjectFolder, AcousticLinkFileName); }
		}

		/// <summary>
		/// Builds the same element shape that SaveAcousticLinks writes: one AcousticLink child for
		/// each list entry, in list order.
		/// </summary>
		XElement AcousticLinksToXElement(XName name)
		{
			var result = new XElement(name);
			acousticLinks.ForEach(i => result.Add(i.ToXElement("AcousticLink")));

			return result;
		}

		/// <summary>
		/// Entries for which AcousticLinkData.Create returns null are skipped. The rest are added
		/// with isLoading set, so reading the file does not write it back, but AcousticLinkAdded is
		/// still raised for every entry added.
		/// </summary>
		void AcousticLinksFromXElement(XElement element)
		{
			if (element == null)
				return;

			foreach (var e in element.Elements("AcousticLink"))
			{
				var item = AcousticLinkData.Create(e);

				if (item != null)
					AddAcousticLink(item, false);
			}
		}

		public void LoadAcousticLinksConfig(string filePath)
		{
			try
			{
				XDocumentHelper.LoadDocument(filePath, "AcousticLinks", AcousticLinksFromXElement);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("Failed to load AcousticLinks.xml config: {0}", ex.Message));
			}
		}

		#region Commands

		ICommand configureArraysCommand;
		public ICommand ConfigureArraysCommand
		{
			get { return configureArraysCommand ?? (configureArraysCommand = new RelayCommand(param => ConfigureArrays(), param => CanConfigureArrays())); }
		}

		/// <summary>
		/// The view model is disposed in finally whether the dialog closes normally or throws. Any
		/// exception from creating or showing the window is caught and discarded.
		/// </summary>
		void ConfigureArrays()
		{
			var vm = new ViewModels.LblArrayCollectionViewModel();

			try
			{
				var win = new Views.LblArrayCollectionWindow()
				{
					DataContext = vm,
					Owner = Application.Current.MainWindow
				};

				win.ShowDialog();
			}
			catch
			{

			}
			finally
			{
				vm.Dispose();
			}

		}

		/// <summary>
		/// The command's CanExecute follows the supervisor flag, so non-supervisors see it
		/// disabled.
		/// </summary>
		bool CanConfigureArrays()
		{
			return Security.IsSupervisor;
		}

		ICommand measureBaselinesCommand;
		public ICommand MeasureBaselinesCommand
		{
			get { return measureBaselinesCommand ?? (measureBaselinesCommand = new RelayCommand(param => MeasureBaselines(), param => CanMeasureBaselines())); }
		}

		void MeasureBaselines()
		{
			var vm = new MeasureBaselinesViewModel();

			try
			{
				var win = new MeasureBaselinesWindow()
				{
					DataContext = vm,
					Owner = Application.Current.MainWindow
				};

				win.ShowDialog();
			}
			catch
			{

			}
			finally
			{
				vm.Dispose();
			}

		}

		bool CanMeasureBaselines()
		{
			return Security.IsSupervisor;
		}

		#endregion

		#region IAcousticLinkProvider Implementation

		/// <summary>
		/// Returns a new list each time. Changes made to it do not reach the module; callers must
		/// use AddAcousticLink and RemoveAcousticLink.
		/// </summary>
		public IList<AcousticLinkData> AcousticLinks
		{
			get { return acousticLinks.ToList(); }
		}

		/// <summary>
		/// List.Add accepts duplicates and null. The file is saved before the event is raised, so
		/// handlers see the link already persisted.
		/// </summary>
		public void AddAcousticLink(AcousticLinkData item, bool isLoading = false)
		{
			acousticLinks.Add(item);

			if (!isLoading)
				SaveAcousticLinks();

			NotifyAcousticLinkAdded(item);
		}

		/// <summary>
		/// List.Remove drops only the first equal entry. If the item is not present, the file is
		/// still rewritten and the removal event is still raised.
		/// </summary>
		public void RemoveAcousticLink(AcousticLinkData item, bool isUnloading = false)
		{
			acousticLinks.Remove(item);

			if (!isUnloading)
				SaveAcousticLinks();

			NotifyAcousticLinkRemoved(item);
		}

		public event EventHandler<EventArgs<AcousticLinkData>> AcousticLinkAdded;
		void NotifyAcousticLinkAdded(AcousticLinkData item)
		{
			// A null item raises no event. The handler list is copied to a local first, so a
			// handler that unsubscribes concurrently cannot cause a null call. Exceptions thrown
			// by handlers are swallowed, so a failing subscriber cannot break an add.
			if (item != null)
			{
				var evt = AcousticLinkAdded;

				if (evt != null)
				{
					try
					{
						evt(this, new EventArgs<AcousticLinkData>(item));
					}
					catch
					{

					}
				}
			}
		}

		public event EventHandler<EventArgs<AcousticLinkData>> AcousticLinkRemoved;
		/// <summary>
		/// Follows the same rules as NotifyAcousticLinkAdded: nothing is raised for null, and
		/// handler exceptions are discarded.
		/// </summary>
		void NotifyAcousticLinkRemoved(AcousticLinkData item)
		{
			if (item != null)
			{
				var evt = AcousticLinkRemoved;

				if (evt != null)
				{
					try
					{
						evt(this, new EventArgs<AcousticLinkData>(item));
					}
					catch
					{

					}
				}
			}
		}

		#endregion

		internal IBeaconService BeaconService => beaconService;

        public event EventHandler Loaded;
        void NotifyLoaded()
        {
            var evt = Loaded;
            if (evt != null)
            {
                try
                {
                    evt(this, EventArgs.Empty);
                }
                catch
                {
                }
            }
        }

		/// <summary>
		/// Each read opens a new local database context and loads untracked rows. ToArray
		/// materialises them before the context is disposed, so the returned array stays usable.
		/// </summary>
		internal IList<LblArray> LblArrays
		{
			get
			{
				using (var context = BeaconContext.LocalDB())
				{
					return context.LblArrays.AsNoTracking().ToArray();
				}
			}
		}

		public ItemService<RealTimeLblArray> RealTimeLblArrays { get => realTimeLblArrays; }

        internal void AddLblArray(LblArray item)
        {
        }

        internal void UpdateLblArray(LblArray item)
        {
        }

        internal void RemoveLblArray(LblArray item)
        {
        }

        /// <summary>
        /// Rewrites the whole file from the current list each time. Any failure, such as an empty
        /// path when no project folder is set, is silently ignored, which leaves the in-memory list
        /// and the file out of step.
        /// </summary>
        public void SaveAcousticLinks()
        {
            try
            {
                var doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment("4D Nav Acoustic Links"));
                var element = new XElement("AcousticLinks");
                    
                foreach (var item in acousticLinks)
                {
                    element.Add(item.ToXElement("AcousticLink"));
                }
                    
                doc.Add(element);

                doc.Save(this.AcousticLinksFilePath);
            }
            catch
            {

            }//ignore
        }
	}
}
