/*
 * Keeps the project's list of calculations, saves it to an XML file in the local project config
 * folder, and hangs each calculation's data source and guidance object under module-level parents.
 * Add and Remove keep four things in step: the list, the ConfigChanged subscription, the
 * data-source tree and the guidance children. When any calculation reports a config change, the
 * whole file is rewritten and the module raises its own ConfigChanged. Load builds a fresh
 * guidance object, reads the file (each entry goes through Add), loads every calculation and
 * registers the data source and guidance. OnLoaded registers the report, Unload and OnUnloaded
 * undo this, and Initialize adds the ribbon and explorer entries.
 */
using Caliburn.Micro;
using ElleVo.Calculations.Events;
using ElleVo.Calculations.LocalizedResources;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.Reports;
using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.ResourceLibrary.Fonts;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.Calculations
{
    [Export(typeof(IModule))]
    [Export(typeof(ICalculationProvider))]
    [Export(typeof(ICalculationService))]
    [ModuleMetadata(ModuleIndex.Calculations)]
    public class CalculationsModule : ModuleBase, ICalculationService, ICalculationProvider, ILayoutItemFactory
    {
        public static Guid CalculationServiceId = new Guid("27841542-0C06-4DB2-B362-55CCAA45B434");
        public static Guid CalculationAlarmCategoryId = new Guid("73E9CBEC-A3E8-49DD-A953-EEE84818CD62");

        #region Constructors

        private CalculationsModule()
        {
            padLock = new object();
            calculations = new List<ICalculation>();
            // Root data source for the module; Add and Remove attach and detach each calculation's
            // own DataSource beneath it.
            dataSource = DataSourceFactory.Create(new UniqueCategory(Strings.Calculations, CalculationServiceId));
        }

        #endregion

        #region Persistence

        private const string DefaultFilename = "Calculations.xml";

        /// <summary>
        /// Resolved on every access, so saving and loading follow the current
        /// Config.LocalConfigProjectFolder.
        /// </summary>
        private string WorkingFilePath => Path.Combine(Config.LocalConfigProjectFolder, DefaultFilename);

        public void SaveConfig()
        {
            try
            {
                // The saved document goes to the change monitor; that import allows a default, so
                // it can be null, hence the null-conditional call.
                var document = XDocumentHelper.SaveDocument(WorkingFilePath, new XComment("Contoso Calculations"), ToXElement("Calculations"));
                changeMonitor?.NotifyOfChange(CalculationServiceId, document);
            }
            catch (Exception e)
            {
                // Save failures are only traced, so callers get no signal that the file was not
                // written.
                Trace.WriteLine($"Failed to save calculations: {e.Message}");
            }
        }

        /// <summary>
        /// Builds the root with a Version attribute and one "Calculation" child per calculation. A
        /// calculation whose serialization throws is left out while the rest are still written, so
        /// the saved file then lacks it.
        /// </summary>
        private XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XAttribute("Version", "1.0"));

            foreach (ICalculation calculation in calculations)
            {
                try
                {
                    element.Add(calculation.ToXElement("Calculation"));
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"Failed to save calculation: {e.Message}");
                }
            }

            return element;
        }

        public void LoadConfig(string filePath)
        {
            try
            {
                // FromXElement is handed over as the callback that receives the loaded content.
                XDocumentHelper.LoadDocument(filePath, "Calculations", FromXElement);
            }
            catch (Exception e)
            {
                Trace.WriteLine($"Failed to load calculations configuration file: {e.Message}");
            }
        }

        /// <summary>
        /// A null element means there is nothing to load. Each "Calculation" child is built by
        /// CalculationFactory and passed through Add, so loaded calculations get the same wiring as
        /// new ones; an entry that fails to parse is traced and skipped. Add appends without
        /// clearing, so the list should be empty beforehand; OnUnloaded clears it.
        /// </summary>
        private void FromXElement(XElement element)
        {
            if (null == element)
                return;

            foreach (XElement calculationElement in element.Elements("Calculation"))
            {
                try
                {
                    var calculation = CalculationFactory.Create(calculationElement);
                    Add(calculation);
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"Failed to load calculation: {e.Message}");
                }
            }
        }
        #endregion

        #region Common

        public Guid Id => CalculationServiceId;

        #endregion

        #region Calculations

        /// <summary>
        /// Returns the backing list itself, so adding or removing through it bypasses the
        /// subscription, data-source and guidance wiring done by Add and Remove.
        /// </summary>
        public IList<ICalculation> Calculations => calculations;

        public void Add(ICalculation calculation)
        {
            // The lock covers the list and the data-source tree; the added event and the guidance
            // update happen after it is released.
            lock (padLock)
            {
                calculations.Add(calculation);
                calculation.ConfigChanged += OnCalculationConfigChanged;
                dataSource.AddChild(calculation.DataSource);
            }

            NotifyCalculationAdded(calculation);

            // guidance is created in Load, so adding a calculation that implements IWithGuidance
            // before Load has run has no guidance parent to attach to.
            if (calculation is IWithGuidance ncng)
            {
                guidance.AddChild(ncng.GuidanceObject);
            }
        }

        /// <summary>
        /// Reverses Add. It unsubscribes first so a change raised while the calculation unloads no
        /// longer triggers a save, then detaches its data source, runs Unload and then OnUnloaded,
        /// and drops it from the list. Removal alone does not call SaveConfig.
        /// </summary>
        public void Remove(ICalculation calculation)
        {
            lock (padLock)
            {
                calculation.ConfigChanged -= OnCalculationConfigChanged;
                dataSource.RemoveChild(calculation.DataSource);
                calculation.Unload();
                calculation.OnUnloaded();
                calculations.Remove(calculation);
                NotifyCalculationRemoved(calculation);
            }

            if (calculation is IWithGuidance ncng)
            {
                guidance.RemoveChild(ncng.GuidanceObject);
            }
        }

        public event EventHandler<CalculationCollectionChangedEventArgs> CalculationAdded;
        public event EventHandler<CalculationCollectionChangedEventArgs> CalculationRemoved;

        private void NotifyCalculationAdded(ICalculation calculation)
        {
            CalculationAdded?.Invoke(this, new CalculationAddedEventArgs(calculation));
        }

        private void NotifyCalculationRemoved(ICalculation calculation)
        {
            CalculationRemoved?.Invoke(this, new CalculationRemovedEventArgs(calculation));
        }

        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Exceptions from subscribers are caught and traced, so one failing handler does not
        /// propagate back into the calculation that raised the change.
        /// </summary>
        private void NotifyConfigChanged()
        {
            try
            {
                ConfigChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Trace.Write(e.Message);
            }
        }

        /// <summary>
        /// Any single calculation's change rewrites the file with every calculation, then tells the
        /// module's own subscribers.
        /// </summary>
        private void OnCalculationConfigChanged(object sender, EventArgs e)
        {
            SaveConfig();
            NotifyConfigChanged();
        }

        #endregion

        #region ILoadable

        public override void Load()
        {
            // Disposes the guidance from an earlier load before replacing it.
            guidance?.Dispose();
            // Must precede LoadConfig, because Add attaches guidance children to this object.
            guidance = new CalculationGuidance();
            LoadConfig(WorkingFilePath);
            // Calculations are loaded only after the whole file has been read and every entry
            // added.
            foreach (var calculation in calculations)
            {
                calculation.Load();
            }

            RealTimeObservationService.Instance.AddDataSource(dataSource);
            IoC.Get<IGuidanceObjectService>().AddItem(guidance);
            // Created here and disposed in OnUnloaded, so OnUnloaded expects Load to have run
            // first.
            mapCollectionViewModel = new CalculationsMapCollectionViewModel(this);
        }

        public override void OnLoaded()
        {
            calculations.ForEach(i => i.OnLoaded());
            // The factory lambda builds a CalculationsReport over the live Calculations list each
            // time a report is made.
            reportCreator = new NavViewReportCreator(() => new CalculationsReport(Calculations)) { Name = "Calculations Report", Description = "Project calculations detail" };
            ControlServiceLocator.Instance.AddItem(typeof(INavViewReportCreator), reportCreator);
        }

        /// <summary>
        /// Only unloads the calculations and withdraws the report creator; the list is kept until
        /// OnUnloaded.
        /// </summary>
        public override void Unload()
        {
            foreach (var c in calculations)
            {
                c.Unload();
            }

            ControlServiceLocator.Instance.RemoveItem(typeof(INavViewReportCreator), reportCreator);
        }

        /// <summary>
        /// Tears down every calculation directly instead of calling Remove, since Remove would
        /// change the list inside this foreach. Unload is not repeated here because Unload already
        /// ran it. The list is cleared only after the loop.
        /// </summary>
        public override void OnUnloaded()
        {
            foreach (var c in calculations)
            {
                c.OnUnloaded();
                dataSource.RemoveChild(c.DataSource);
                NotifyCalculationRemoved(c);
                if (c is IWithGuidance ncng)
                {
                    guidance.RemoveChild(ncng.GuidanceObject);
                }
            }

            calculations.Clear();
            RealTimeObservationService.Instance.RemoveDataSource(dataSource);
            IoC.Get<IGuidanceObjectService>().RemoveItem(guidance);
            mapCollectionViewModel.Dispose();
        }

        #endregion

        #region IModule

        public override void Initialize()
        {
            // When HidePosition is set, no ribbon or explorer entries are added.
            if (SecurityViewModel.HidePosition)
            {
                return;
            }

            if (Ribbon != null)
            {
                // Setup/Configure group button that opens the edit dialog; its command is enabled
                // only for supervisors.
                var ribbonGroup = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Setup, Framework.LocalizedResources.Strings.ConfigureGroup, 0);
                var image = new IconMath().GetImageSource();
                ribbonGroup.ControlDataCollection.Add(new ButtonData
                {
                    Label = Strings.Calculations,
                    Command = new DelegateResultCommand(ConfigureCalculations, CanConfigureCalculations),
                    SmallImageSource = image,
                    ToolTipTitle = "Calculations Configuration",
                    ToolTipDescription = "Configure calculations.",
                    ToolTipImageSource = image,
                    KeyTip = "C"
                });

                // View/Windows group button that adds a status tool to the workspace.
                ribbonGroup = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.View, Framework.LocalizedResources.Strings.WindowsGroup, 0);
                ribbonGroup.ControlDataCollection.Add(new ButtonData
                {
                    Label = Strings.Calculations,
                    Command = new DelegateResultCommand(ViewCalculations, CanViewCalculations),
                    SmallImageSource = image,
                    ToolTipTitle = "Add Calculations View",
                    ToolTipDescription = "Add a calculations status view to the current workspace",
                    ToolTipImageSource = image,
                    KeyTip = "C"
                });
            }

            if (Explorer != null)
            {
                // First throws if the explorer has no item named Setup.
                Explorer.First(x => x.DisplayName == Framework.LocalizedResources.Strings.Setup)
                    .Add(new EditCalculationsExplorerItem(this));
            }
        }

        private IEnumerable<IResult> ConfigureCalculations()
        {
            // Modal dialog with OK and Cancel, owned by the main window, sized to its content and
            // resizable by grip.
            var viewModel = new EditCalculationsViewModel(this, DialogButtons.Ok | DialogButtons.Cancel);
            yield return Show.ScreenDialog(viewModel, null, new Dictionary<string, object>
            {
                {"ShowInTaskbar", false},
                {"SizeToContent", SizeToContent.WidthAndHeight},
                {"ResizeMode", ResizeMode.CanResizeWithGrip},
                {"Owner", Application.Current.MainWindow}
            });
        }

        private bool CanConfigureCalculations()
        {
            return Security.IsSupervisor;
        }

        private IEnumerable<IResult> ViewCalculations()
        {
            yield return Show.Tool(new CalculationsStatusViewModel(this));
        }

        private bool CanViewCalculations()
        {
            return true;
        }

        #endregion

        #region ILayoutItemFactory

        /// <summary>
        /// Rebuilds a CalculationsStatusViewModel when a saved layout asks for that type; any other
        /// type returns null.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(CalculationsStatusViewModel))
            {
                return new CalculationsStatusViewModel(this);
            }

            return null;
        }
        #endregion

        #region Fields

        private readonly object padLock;
        private readonly List<ICalculation> calculations;
        private readonly DataSource dataSource;
        private CalculationGuidance guidance;
        private INavViewReportCreator reportCreator;
        private CalculationsMapCollectionViewModel mapCollectionViewModel;
        /// <summary>
        /// AllowDefault leaves this null when no IMonitorChanges export exists, which SaveConfig
        /// allows for.
        /// </summary>
        [Import(AllowDefault = true)]
        private IMonitorChanges changeMonitor;

        #endregion
    }
}
