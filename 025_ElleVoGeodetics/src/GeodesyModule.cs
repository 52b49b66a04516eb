/*
 * Loads, keeps and saves the project's geodesy model, and adds geodesy commands to the menu,
 * ribbon and explorer. Load calls LoadConfig, which reads the geodesy XML file. If that file is
 * missing it falls back to a legacy project file, and if that is missing too it uses defaults. The
 * GeodesyModel setter moves the Changed subscription to the new model and hands the model to the
 * Geodesy singleton, so every model change is re-saved and forwarded to the optional change
 * monitor. Initialize builds the UI entries from static option fields, and OnLoaded and Unload add
 * and remove a report creator. Each utility command is a Caliburn.Micro coroutine that yields one
 * Show result.
 */
namespace ElleVo.Geodetics
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Media;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Common;
    using Common.Coordinates;
    using Common.Helpers;
    using Common.Interfaces;
    using Common.Reports;
    using Common.Units;
    using Framework;
    using Framework.LocalStorage;
    using ResourceLibrary.Fonts;

    using Caliburn.Micro;
    using LocalizedResources;

    using Geodetics.Models;
    using Geodetics.Reports;
    using Geodetics.Reports.ViewModels;
    using Geodetics.Utilities;
    using Geodetics.Utilities.ViewModels;
    using Geodetics.ViewModels;
    using Modules.Explorer.Models;

    using Framework.Results;

    using Modules.Ribbon.Models;
    using Modules.Menu.Models;

    using System.ComponentModel;

    /// <summary>
    /// Exported both as IModule and as its own concrete type, so it can be imported either way.
    /// </summary>
    [Export(typeof(IModule))]
    [Export(typeof(GeodesyModule))]
    [ModuleMetadata(10)]
    public class GeodesyModule : ModuleBase
    {
        /// <summary>
        /// Static options that Initialize reads only while it builds the UI, so changing them
        /// afterwards does not alter entries already added. The default leaves out the Utilities
        /// flag, so the Utilities blocks for both the menu and the ribbon are skipped unless a host
        /// adds that flag.
        /// </summary>
        public static MenuDisplayOptions MenuDisplayOptions =
            MenuDisplayOptions.HorizontalCRS |
            MenuDisplayOptions.VerticalCRS;

        /// <summary>
        /// Checked only in Initialize, where the Explorer flag decides whether a Project Center
        /// node is added under Setup.
        /// </summary>
        public static DisplayOptions ProjectCenterDisplayMask = DisplayOptions.Explorer;

        public static bool FilterUnitTypesBasedOnCRSUnit = false;
        public static UnitTypes ElevationUnitTypesToShow = UnitTypes.Metric | UnitTypes.Imperial;

        /// <summary>
        /// Passed as the second constructor argument of GeodeticCalculatorViewModel when the
        /// calculator opens.
        /// </summary>
        public static bool CanChangeCrsBInGeodeticCalculator = true;

        /// <summary>
        /// Values are distinct powers of two, so they combine as bits. Defaults is 1|8|16|32 = 57,
        /// which leaves out SpatialRangeBearing and RotatePitchRoll. Only the menu branch of
        /// Initialize checks this mask; the ribbon adds every utility button regardless.
        /// </summary>
        [Flags]
        public enum MenuUtilities
        {
            None = 0,
            RangeBearing = 1,
            SpatialRangeBearing = 2,
            RotatePitchRoll = 4,
            OffsetUtility = 8,
            Transforms = 16,
            GeodeticCalculator = 32,
            Defaults = RangeBearing | OffsetUtility | Transforms | GeodeticCalculator
        }

        public static MenuUtilities MenuUtilitiesToShow = MenuUtilities.Defaults;

        /// <summary>
        /// When SaveConfig gets no path, it places this name under Config.RootProjectFolder.
        /// </summary>
        private const string geodesyFilename = "Geodesy.xml";
        /// <summary>
        /// Legacy file name, tested with File.Exists relative to the current directory. It is read
        /// only when the new-format document cannot be loaded.
        /// </summary>
        private const string oldProjectFilename = "Project.xml";

        /// <summary>
        /// Backing field for GeodesyModel. Assign through the property so the Changed handler and
        /// Geodesy.SetModel stay in step with it.
        /// </summary>
        private Models.GeodesyModel geodesyModel;

        private INavViewReportCreator reportCreator;

        /// <summary>
        /// With AllowDefault, composition leaves this null when no IMonitorChanges export exists,
        /// so OnGeodesyModelChanged checks it before use.
        /// </summary>
        [Import(AllowDefault = true)]
        private IMonitorChanges changeMonitor;

        /// <summary>
        /// Every branch assigns through the GeodesyModel property, so the Changed subscription and
        /// Geodesy.SetModel follow whichever source wins. The last line then reads ProjectCenter,
        /// so it relies on the chosen branch leaving a non-null model.
        /// </summary>
        public void LoadConfig(string fileName)
        {
            // A null result here means no usable "Geodesy" document, and control moves on to the
            // legacy file check.
            var element = ElleVo.Common.Helpers.XDocumentHelper.LoadDocument(fileName, "Geodesy");

            if (element != null)
            {
                try
                {
                    GeodesyModel = Models.GeodesyModel.FromConfig(element);
                }
                catch(Exception e)
                {
                    // A parse failure only writes a trace line. The defaults are not written back
                    // to disk at this point.
                    GeodesyModel = Models.GeodesyModel.Default();
                    Trace.WriteLine(string.Format("Failed to load geodesy configuration. Using defaults. {0}", e.Message));
                }
            }
            else if (File.Exists(GeodesyModule.oldProjectFilename))
            {
                try
                {
                    // Migration path: once the legacy file loads, the model is written at once in
                    // the new format. SaveConfig is called directly, not through Changed, so the
                    // change monitor is not notified of this save.
                    GeodesyModel = Models.GeodesyModel.FromOldConfig(GeodesyModule.oldProjectFilename);
                    GeodesyModule.SaveConfig(geodesyModel);
                }
                catch (Exception e)
                {
                    GeodesyModel = Models.GeodesyModel.Default();
                    Trace.WriteLine(string.Format("Failed to load old version of geodesy configuration. Using defaults. {0}", e.Message));
                }
            }
            else
            {
                GeodesyModel = Models.GeodesyModel.Default();
            }

            // Publishes the loaded project center as the process-wide default Geographic2D.
            Common.Coordinates.Geographic2D.Default = geodesyModel.ProjectCenter;
        }

        /// <summary>
        /// Static, so it can save any model. The root element is named "Geodesy", matching the name
        /// LoadConfig asks for. The returned XDocument is what OnGeodesyModelChanged forwards to
        /// the change monitor.
        /// </summary>
        public static XDocument SaveConfig(Models.GeodesyModel model, string filePath = null)
        {
            if (filePath == null)
            {
                filePath = Path.Combine(Config.RootProjectFolder, geodesyFilename);
            }
            return ElleVo.Common.Helpers.XDocumentHelper.SaveDocument(filePath, new XComment("dorneTia Geodesy"), model.ToXElement("Geodesy"));
        }

        public Models.GeodesyModel GeodesyModel
        {
            get { return geodesyModel;}
            // Detaching from the old model first means its later changes no longer trigger saves.
            // Assigning the same instance again runs -= then +=, which leaves exactly one
            // subscription. Null is also passed on to Geodesy.SetModel.
            set
            {
                if (geodesyModel != null)
                {
                    geodesyModel.Changed -= this.OnGeodesyModelChanged;
                }
                geodesyModel = value;
                if (geodesyModel != null)
                {
                    geodesyModel.Changed += this.OnGeodesyModelChanged;
                }
                Geodesy.SetModel(geodesyModel);
            }
        }

        /// <summary>
        /// Runs on every Changed event. It saves first and notifies the monitor only if the save
        /// succeeded. Any exception from either step is traced and swallowed, so it never reaches
        /// the code that raised Changed.
        /// </summary>
        private void OnGeodesyModelChanged(object sender, EventArgs e)
        {
            try
            {
                var xml = SaveConfig(geodesyModel);
                if (changeMonitor != null)
                {
                    changeMonitor.NotifyOfChange(Models.GeodesyModel.UniqueId, xml);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to save geodesy: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The default vertical CRSes are checked before the configuration is read. If either step
        /// throws, the exception is only traced, and the model field keeps its previous value,
        /// which may be null.
        /// </summary>
        public override void Load()
        {
            try
            {
                Models.GeodesyModel.CheckAndAddDefaultVerticalCrses();
                LoadConfig(geodesyFilename);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Load geodesy exception. {0}", e.Message));
            }
        }

        /// <summary>
        /// The factory reads the GeodesyModel property each time it runs, so a report shows the
        /// model that is current at that moment.
        /// </summary>
        public override void OnLoaded()
        {
            reportCreator = new NavViewReportCreator(() => new GeodesyReport(GeodesyModel)) { Name = "Geodesy Report", Description = "Project geodesy detail" };
            ControlServiceLocator.Instance.AddItem(typeof(INavViewReportCreator), reportCreator);
        }

        public override void Unload()
        {
            // Removes the same instance that OnLoaded stored in reportCreator.
            ControlServiceLocator.Instance.RemoveItem(typeof(INavViewReportCreator), reportCreator);
        }

        public override void OnUnloaded()
        {

        }

        /// <summary>
        /// When HidePosition is set, nothing is added, and UpdateUoMMasks at the end is skipped as
        /// well.
        /// </summary>
        public override void Initialize()
        {
            if (ElleVo.Common.SecurityViewModel.HidePosition)
            {
                return;
            }

            if (Menu != null)
            {
                // First throws if no top-level menu item has the Setup header.
                MenuItemBase setupMenuItem = Menu.First(x => x.Header == Framework.LocalizedResources.Strings.SetupMenu);

                if (MenuDisplayOptions.HasFlag(MenuDisplayOptions.HorizontalCRS))
                {
                    setupMenuItem.Add(new MenuItem(LocalizedResources.Strings.HorizontalCRS, ConfigureHorizontalCrs).WithUISymbol("⇆", "Segoe UI Symbol"));
                }
                if (MenuDisplayOptions.HasFlag(MenuDisplayOptions.VerticalCRS))
                {
                    setupMenuItem.Add(new MenuItem(LocalizedResources.Strings.VerticalCRS, ConfigureVerticalCrs).WithUISymbol("⇵", "Segoe UI Symbol"));
                }

                // Each utility entry is added only when its MenuUtilitiesToShow flag is set. With
                // the defaults that is Transforms, Range/Bearing, Offset Utility and Geodetic
                // Calculator.
                if (MenuDisplayOptions.HasFlag(MenuDisplayOptions.Utilities))
                {
                    MenuItemBase utilitiesMenuItem = Menu.First(x => x.Header == Framework.LocalizedResources.Strings.UtilitiesMenu);
                    if (MenuUtilitiesToShow.HasFlag(MenuUtilities.Transforms))
                    {
                        utilitiesMenuItem.Add(new MenuItem("Transforms", EditTransforms));
                    }
                    // One range/bearing icon is shared by both range/bearing items. Below, one
                    // rotate icon serves the rotate, offset and calculator items.
                    ImageSource menuIcon = new IconRangeBearing().GetImageSource();
                    if (MenuUtilitiesToShow.HasFlag(MenuUtilities.RangeBearing))
                    {
                        utilitiesMenuItem.Add(new MenuItem("Range/Bearing", EditRangeBearing).WithImageSource(menuIcon));
                    }
                    if (MenuUtilitiesToShow.HasFlag(MenuUtilities.SpatialRangeBearing))
                    {
                        utilitiesMenuItem.Add(new MenuItem("Spatial Range/Bearing", EditSpatialRangeBearing).WithImageSource(menuIcon));
                    }
                    ImageSource rotateIcon = new IconRotate3Axes().GetImageSource();
                    if (MenuUtilitiesToShow.HasFlag(MenuUtilities.RotatePitchRoll))
                    {
                        utilitiesMenuItem.Add(new MenuItem("Rotate Pitch/Roll", EditRotatePitchRoll).WithImageSource(rotateIcon));
                    }
                    if (MenuUtilitiesToShow.HasFlag(MenuUtilities.OffsetUtility))
                    {
                        utilitiesMenuItem.Add(new MenuItem("Offset Utility", OffsetUtility).WithImageSource(rotateIcon));
                    }
                    if (MenuUtilitiesToShow.HasFlag(MenuUtilities.GeodeticCalculator))
                    {
                        utilitiesMenuItem.Add(new MenuItem("Geodetic Calculator", GeodeticCalculatorUtility).WithImageSource(rotateIcon));
                    }
                }

            }

            // Both CRS buttons are added whatever MenuDisplayOptions holds. Their CanExecute
            // methods always return true, so the buttons are always enabled.
            if (Ribbon != null)
            {
                var setupGroup = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Setup, Framework.LocalizedResources.Strings.ProjectGroup, 0);
                var menuIcon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/MapWhite.png"));

                setupGroup.ControlDataCollection.Add(new ButtonData { Label = LocalizedResources.Strings.HorizontalCRS, Command = new DelegateResultCommand(ConfigureHorizontalCrs, CanConfigureHorizontalCrs), SmallImageSource = menuIcon, ToolTipTitle = "Configure horizontal CRS", ToolTipDescription = "Configure horizontal CRS and associated transforms", ToolTipImageSource = menuIcon, KeyTip = "H" });
                menuIcon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/CoordinateRectangular3D.png"));
                setupGroup.ControlDataCollection.Add(new ButtonData { Label = LocalizedResources.Strings.VerticalCRS, Command = new DelegateResultCommand(ConfigureVerticalCrs, CanConfigureVerticalCrs), SmallImageSource = menuIcon, ToolTipTitle = "Configure vertical CRS", ToolTipDescription = "Configure vertical CRS", ToolTipImageSource = menuIcon, KeyTip = "V" });


                // Unlike the menu, the ribbon ignores MenuUtilitiesToShow and adds all eight
                // utility buttons. These include Intercept and File Conversion, which have no menu
                // entries.
                if (MenuDisplayOptions.HasFlag(MenuDisplayOptions.Utilities))
                {
                    var navigateGroup = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Home, Framework.LocalizedResources.Strings.UtilitiesGroup, 0);
                    menuIcon = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Ruler.png"));
                    ImageSource menuIcon2 = new IconTranslateRotate().GetImageSource();
                    // The Ruler bitmap, still held in menuIcon, is the tooltip image for every
                    // utility button, while the small images vary from button to button.
                    navigateGroup.ControlDataCollection.Add(new ButtonData { Label = LocalizedResources.Strings.Transforms, Command = new DelegateResultCommand(EditTransforms), SmallImageSource = menuIcon2, ToolTipTitle = "Geodetic Conversion and Transform", ToolTipDescription = "Compute the conversion between the working projected CRS and the source geographic CRS and transform between the working datum and other datums that have been defined", ToolTipImageSource = menuIcon, KeyTip = "T" });

                    ImageSource menuIcon3 = new IconRangeBearing().GetImageSource();
                    navigateGroup.ControlDataCollection.Add(new ButtonData { Label = LocalizedResources.Strings.RangeBearing, Command = new DelegateResultCommand(EditRangeBearing), SmallImageSource = menuIcon3, ToolTipTitle = "Range/Bearing", ToolTipDescription = "Calculate the range and bearing between two points or given a position, a range and a bearing calculate the resulting position. Also known as the direct and inverse geodetic problem", ToolTipImageSource = menuIcon, KeyTip = "R" });
                    navigateGroup.ControlDataCollection.Add(new ButtonData { Label = LocalizedResources.Strings.SpatialRangeBearing, Command = new DelegateResultCommand(EditSpatialRangeBearing), SmallImageSource = menuIcon3, ToolTipTitle = "Spatial Range/Bearing", ToolTipDescription = "Calculate the spatial range and bearing on the ellipsoid and terrain/seafloor between two points. Also known as the spatial inverse geodetic problem", ToolTipImageSource = menuIcon, KeyTip = "S" });
                    navigateGroup.ControlDataCollection.Add(new ButtonData { Label = "Intercept", Command = new DelegateResultCommand(this.CreateInterceptTool), SmallImageSource = menuIcon3, ToolTipTitle = "Intercept Calculation", ToolTipImageSource = menuIcon, KeyTip = "S" });
                    ImageSource menuIcon4 = new IconRotate3Axes().GetImageSource();
                    navigateGroup.ControlDataCollection.Add(new ButtonData { Label = LocalizedResources.Strings.RotatePitchRoll, Command = new DelegateResultCommand(EditRotatePitchRoll), SmallImageSource = menuIcon4, ToolTipTitle = "Rotate Pitch/Roll", ToolTipDescription = "Rotate a pitch and roll at one heading to a pitch and roll at another heading ", ToolTipImageSource = menuIcon, KeyTip = "P" });
                    navigateGroup.ControlDataCollection.Add(new ButtonData { Label = LocalizedResources.Strings.OffsetUtility, Command = new DelegateResultCommand(OffsetUtility), SmallImageSource = menuIcon4, ToolTipTitle = LocalizedResources.Strings.OffsetUtility, ToolTipDescription = "Using x,y,z, and heading,roll, pitch offsets, determine the position and attitude of a remote position, or reference position", ToolTipImageSource = menuIcon, KeyTip = "O" });
                    navigateGroup.ControlDataCollection.Add(new ButtonData { Label = "Geodetic Calculator", Command = new DelegateResultCommand(GeodeticCalculatorUtility), SmallImageSource = menuIcon4, ToolTipTitle = "Geodetic Calculator", ToolTipDescription = "Transform coordinates between the working transform and others", ToolTipImageSource = menuIcon, KeyTip = "C", Id = "geodeticCalculator" });
                    navigateGroup.ControlDataCollection.Add(new ButtonData { Label = "Geodetic File Conversion", Command = new DelegateResultCommand(GeodeticCalculatorBatchUtility), SmallImageSource = menuIcon4, ToolTipTitle = "Geodetic File Conversion", ToolTipDescription = "Transform file coordinates", ToolTipImageSource = menuIcon, KeyTip = "B", Id = "geodeticFileConversion" });
                }
            }

            if (Explorer != null)
            {
                // First throws if the explorer has no Setup node.
                var setupExplorerItem = Explorer.First(x => x.DisplayName == Framework.LocalizedResources.Strings.Setup);
                // A null factory makes this node only a parent for the three geodesy children.
                var geodesyExplorerItem = new ExplorerItem(LocalizedResources.Strings.Geodesy, null);
                // Each factory reads the geodesyModel field when the node opens, not when it is
                // built here.
                geodesyExplorerItem.Add(new ExplorerItem(LocalizedResources.Strings.HorizontalCRS, () => new ConfigureHorizontalCrsExplorerViewModel(geodesyModel)).WithUISymbol("⇆", "Segoe UI Symbol"));
                geodesyExplorerItem.Add(new ExplorerItem(LocalizedResources.Strings.VerticalCRS, () => new ConfigureVerticalCrsExplorerViewModel(geodesyModel)).WithUISymbol("⇵", "Segoe UI Symbol"));
                // Builds the report view model and passes its Data under the "GeodesyReportData"
                // key to a viewer that loads the report layout embedded in this assembly.
                geodesyExplorerItem.Add(new ExplorerItem(LocalizedResources.Strings.Report, () => { var model = new GeodesyReportViewModel(geodesyModel); Dictionary<string, object> parameters = new Dictionary<string, object>(); parameters.Add("GeodesyReportData", model.Data); return new ReportViewerView(new Uri("pack://application:,,,/ElleVo.Geodetics;component/Reports/GeodesyReport.igr"), parameters); }).WithUISymbol("2", "Wingdings"));
                setupExplorerItem.Add(new TreeViewItemBase[] { geodesyExplorerItem.WithUISymbol("ü", "Webdings") });

                if (ProjectCenterDisplayMask.HasFlag(DisplayOptions.Explorer))
                {
                    // The Setup node is looked up a second time. This dialog offers OK and Cancel
                    // buttons.
                    Explorer.First(x => x.DisplayName == Framework.LocalizedResources.Strings.Setup).Add(new TreeViewItemBase[] { new ExplorerItem("Project Center", () => new ProjectCenterViewModel(geodesyModel) { DialogButtons = Framework.DialogButtons.Cancel | Framework.DialogButtons.OK }) });
                }

            }
            // The model may still be null if Load failed, so this call is guarded.
            if (geodesyModel != null)
            {
                geodesyModel.UpdateUoMMasks();
            }

        }

        /// <summary>
        /// A single result is yielded, and the Caliburn.Micro coroutine runner executes it to open
        /// the dialog. Manual sizing at 1000×500 with resizing allowed.
        /// </summary>
        IEnumerable<IResult> ConfigureHorizontalCrs()
        {
            yield return Show.ScreenDialog<ConfigureHorizontalCrsDialogViewModel>(new ConfigureHorizontalCrsDialogViewModel(geodesyModel), settings: new Dictionary<string, object>()
            {
                {"ShowInTaskbar", false},
                {"ResizeMode", ResizeMode.CanResize },
                {"SizeToContent", SizeToContent.Manual },
                {"Height", 500 },
                {"Width", 1000}
            });

        }

        private bool CanConfigureHorizontalCrs()
        {
            return true;
        }


        /// <summary>
        /// Unlike the horizontal dialog, this one sizes itself to its content.
        /// </summary>
        IEnumerable<IResult> ConfigureVerticalCrs()
        {
            yield return Show.ScreenDialog<ConfigureVerticalCrsDialogViewModel>(new ConfigureVerticalCrsDialogViewModel(geodesyModel), settings: new Dictionary<string, object>()
            {
                {"ShowInTaskbar", false},
                {"ResizeMode", ResizeMode.CanResize },
                {"SizeToContent", SizeToContent.WidthAndHeight }
            });

        }

        private bool CanConfigureVerticalCrs()
        {
            return true;
        }

        /// <summary>
        /// The ExpandoObject carries window properties for Show.Window to apply: fixed size, no
        /// taskbar entry and always on top. The other utility windows below use the same three
        /// settings.
        /// </summary>
        private IEnumerable<IResult> EditTransforms()
        {
            dynamic window = new System.Dynamic.ExpandoObject();
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.Topmost = true;
            yield return Show.Window(new TransformUtilityViewModel(), null, window);
        }
        private IEnumerable<IResult> EditRangeBearing()
        {
            dynamic window = new System.Dynamic.ExpandoObject();
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.Topmost = true;

            // The window opens in Direct mode.
            yield return Show.Window(new GeoDirectInverseViewModel(SolutionType.Direct), null, window);
        }
        private IEnumerable<IResult> EditSpatialRangeBearing()
        {
            dynamic window = new System.Dynamic.ExpandoObject();
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.Topmost = true;

            yield return Show.Window(new SpatialDirectInverseViewModel(SolutionType.Direct), null, window);
        }

        /// <summary>
        /// Public, unlike the other utility commands. Only the Intercept ribbon button uses it.
        /// </summary>
        public IEnumerable<IResult> CreateInterceptTool()
        {
            dynamic window = new System.Dynamic.ExpandoObject();
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.Topmost = true;

            yield return Show.Window(new InterceptViewModel(), null, window);
        }

        private IEnumerable<IResult> EditRotatePitchRoll()
        {
            dynamic window = new System.Dynamic.ExpandoObject();
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.Topmost = true;


            yield return Show.Window(new RotatePitchRollViewModel(), null, window);
        }
        private IEnumerable<IResult> OffsetUtility()
        {
            dynamic window = new System.Dynamic.ExpandoObject();
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.Topmost = true;


            yield return Show.Window(new OffsetUtilityViewModel(), null, window);
        }

        /// <summary>
        /// Uses the Geodesy singleton rather than the geodesyModel field. The 'as' cast yields null
        /// if that instance is not a GeodesyModel.
        /// </summary>
        private IEnumerable<IResult> GeodeticCalculatorUtility()
        {
            yield return Show.Screen<GeodeticCalculatorViewModel>(new GeodeticCalculatorViewModel(Geodesy.Instance as GeodesyModel, CanChangeCrsBInGeodeticCalculator),null, new Dictionary<string, object>() { { "ShowInTaskbar", false }, { "SizeToContent", SizeToContent.WidthAndHeight }, { "ResizeMode", ResizeMode.NoResize } });
        }

        private IEnumerable<IResult> GeodeticCalculatorBatchUtility()
        {
            // The local storage provider is resolved from the IoC container each time the command
            // runs.
            var localStorage = IoC.Get<ILocalStorageProvider>();
            yield return Show.Screen<GeodeticFileConversionViewModel>(new GeodeticFileConversionViewModel(Geodesy.Instance as GeodesyModel, localStorage), null, new Dictionary<string, object>() { { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize }, { "SizeToContent", SizeToContent.WidthAndHeight }, { "Height", 400 }, { "Width", 800 } });
        }

        /// <summary>
        /// Opens the EPSG view model with the same window settings as the other utility windows.
        /// </summary>
        IEnumerable<IResult> ShowEpsg()
        {
            dynamic window = new System.Dynamic.ExpandoObject();
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.Topmost = true;

            yield return Show.Window(new EpsgViewModel(), null, window);
        }

        #region IModule impl

        /// <summary>
        /// When set, these pages replace the default wizard pages completely.
        /// </summary>
        public IEnumerable<IWizardScreen> CustomNewProjectPages { get; set; }
        public override IEnumerable<IWizardScreen> NewProjectPages
        {
            get
            {
                if (CustomNewProjectPages != null)
                {
                    return CustomNewProjectPages;
                }

                // Each read of the getter builds a fresh default model and new page instances.
                // Both pages share that one model, which is separate from the module's own model.
                var geodesyModel = Models.GeodesyModel.Default();
                return new List<IWizardScreen>()
                    {
                        new HorizontalCrsWizardPageViewModel(geodesyModel),
                        new VerticalCrsWizardPageViewModel(geodesyModel)
                    };
            }
        }

        #endregion

    }
}
