/*
 * Keeps a list of simulated observation sources and exposes each one as a child of a single data
 * source registered with the real-time observation service. Their configuration is saved to one
 * XML file and their runtime state to another file of the same name in a different folder. Load
 * builds the list from the config file and registers the data source; OnLoaded restores state;
 * Unload saves state and detaches the children; OnUnloaded clears, unregisters and disposes. Add
 * and Remove keep the list, the data source children, the ConfigChanged subscription and the
 * config file in step, and raise CollectionChanged. Initialize adds an explorer entry and a ribbon
 * button, both of which open a SimulationsViewModel.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Modules;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Simulation.Models;
using ElleVo.Simulation.ViewModels;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using ElleVo.Simulation.LocalizedResources;
using ElleVo.NavViewCore.Observations;
using DataSourceCollectionChangedEventArgs = ElleVo.Simulation.Events.SimulationCollectionChangedEventArgs;
using ElleVo.Common;
using ElleVo.Common.Helpers;

namespace ElleVo.Simulation
{
    [Export(typeof(IModule))]
    [Export(typeof(ISimulationProvider))]
    [ModuleMetadata(200)]
    public class SimulationModule : ModuleBase, ISimulationProvider, Common.Interfaces.IUniqueName, ILayoutItemFactory
    {
        #region Constants

        /// <summary>
        /// Used for both the config file and the state file; only the folder differs.
        /// </summary>
        private const string ConfigFilename = "Simulation.xml";

        #endregion

        private static Guid UniqueId = new Guid("A1DDDF9E-143C-4583-9419-8942D6FB0500");

        /// <summary>
        /// Guards the list in Add, Remove and the Simulations getter; the lifecycle loops and
        /// SaveConfig itself do not take it.
        /// </summary>
        private object padlock;

        /// <summary>
        /// Null until Load runs, so every member that touches it needs Load first; OnUnloaded
        /// empties it.
        /// </summary>
        private List<SimulatedObservationSource> simulations;
        /// <summary>
        /// Parent of every simulation's own data source; null again after OnUnloaded.
        /// </summary>
        private ElleVo.NavViewCore.Observations.DataSource dataSource;

        #region Constructors

        /// <summary>
        /// Only prepares the lock; the list and data source are created in Load.
        /// </summary>
        private SimulationModule()
        {
            padlock = new object();
        }

        #endregion

        #region Private Members

        private string WorkingFilePath
        {
            get
            {
                return Path.Combine(Config.LocalConfigProjectFolder, ConfigFilename);
            }
        }

        /// <summary>
        /// Rebuilds the whole file from the current list on each call, under a "Simulations" root
        /// with Version 1.0; any failure is traced rather than thrown.
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                string workingFilePath = WorkingFilePath;
                // Creates the project folder on first save; it does nothing if the folder already
                // exists.
                Directory.CreateDirectory(Path.GetDirectoryName(workingFilePath));

                XDocument doc =
                    new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("4D Nav Simulation Configuration"));

                var root = new XElement("Simulations",
                                        new XAttribute("Version", "1.0"));
                foreach (SimulatedObservationSource item in simulations)
                {
                    try
                    {
                        // A simulation whose ToXElement throws is left out, so one bad entry does
                        // not stop the rest from being saved.
                        root.Add(item.ToXElement("Simulation"));
                    }
                    catch
                    {
                    }
                }

                doc.Add(root);

                // The new document is written to a temporary file first, and the old file is
                // deleted only after that write has succeeded.
                string tempFilePath = workingFilePath + ".tmp";
                doc.Save(tempFilePath);
                if (File.Exists(workingFilePath))
                {
                    File.Delete(workingFilePath);
                }
                // File.Move throws if the target exists, which is why the old file is deleted just
                // before.
                File.Move(tempFilePath, workingFilePath);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Failed to save simulations: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Appends to the list without clearing it and neither loads nor subscribes the items, so
        /// it relies on Load to create the list first and finish each item afterwards; a missing
        /// file or root leaves the list empty.
        /// </summary>
        public void LoadConfig()
        {
            string workingFilePath = WorkingFilePath;
            if (File.Exists(workingFilePath))
            {
                try
                {
                    XDocument doc = XDocument.Load(workingFilePath);

                    XElement root = doc.Element("Simulations");
                    if (root != null)
                    {
                        foreach (XElement element in root.Elements("Simulation"))
                        {
                            try
                            {
                                // The factory may return null, and such elements are dropped; an
                                // exception only skips this element and is traced.
                                var item = SimulatedObservationSourceFactory.Create(element);
                                if (item != null)
                                {
                                    simulations.Add(item);
                                }
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(String.Format("Failed to load simulation: {0}", ex.Message));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(String.Format("Failed to load simulations: {0}", ex.Message));
                }
            }
        }

        private string StateFilePath
        {
            get
            {
                return Path.Combine(Config.LocalStateProjectFolder, ConfigFilename);
            }
        }

        /// <summary>
        /// With no path given, the state file under the local state project folder is used; errors
        /// are traced, not thrown.
        /// </summary>
        private void SaveState(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = StateFilePath;
            }

            try
            {
                XDocumentHelper.SaveDocument(
                    filePath,
                    new XComment("4D Nav Simulations"),
                    StateToXElement("Simulations"));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to save simulation state file: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Hands the "Simulations" root to StateFromXElement; a missing or broken file is traced
        /// and leaves every simulation in its default state.
        /// </summary>
        private void LoadState(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = StateFilePath;
            }

            try
            {
                XDocumentHelper.LoadDocument(
                    filePath,
                    "Simulations",
                    element => StateFromXElement(element));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to load simulation state file: {0}", ex.Message));
            }
        }
        
        /// <summary>
        /// Each simulation writes its own state element, which is tagged with its Id so that
        /// StateFromXElement can find the owner; null elements and throwing simulations are
        /// skipped.
        /// </summary>
        private XElement StateToXElement(XName name)
        {
            XElement element = new XElement(name);
            foreach (var sim in simulations)
            {
                try
                {
                    var simEle = sim.StateToXElement("Simulation");
                    if (simEle != null)
                    {
                        simEle.Add(new XAttribute("Id", sim.Id));
                        element.Add(simEle);
                    }
                }
                catch { }
            }
            return element;
        }

        private void StateFromXElement(XElement element)
        {
            foreach (var simEle in element.Elements("Simulation"))
            {
                try
                {
                    // The explicit Guid conversion throws on a missing or malformed Id, which the
                    // empty catch turns into a skip of that element.
                    Guid id = (Guid)simEle.Attribute("Id");
                    // State for an Id no longer in the list is ignored; for example, after one of
                    // three saved simulations is removed, its element finds no match and is
                    // dropped.
                    var sim = simulations.FirstOrDefault(i => i.Id == id);
                    if (sim != null)
                    {
                        sim.StateFromXElement(simEle);
                    }
                }
                catch { }
            }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Returns an array copied under the lock, so callers can enumerate while Add or Remove
        /// change the list; the array is fixed size, so calling Add or Remove on it throws
        /// NotSupportedException.
        /// </summary>
        internal IList<SimulatedObservationSource> Simulations
        {
            get 
            {
                lock (padlock)
                {
                    return simulations.ToArray();
                }
            }
        }

        public Guid Id
        {
            get { return UniqueId; }
        }

        public string Name
        {
            get { return "Simulations"; }
        }

        public string Description
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Raised inside the lock by Add and Remove, carrying a single item per event.
        /// </summary>
        internal event EventHandler<DataSourceCollectionChangedEventArgs> CollectionChanged;

        private void NotifySimulationAdded(SimulatedObservationSource simulation)
        {
            // Copying the delegate first means a handler unsubscribing between the check and the
            // call cannot cause a null call.
            var ev = this.CollectionChanged;
            if (ev != null)
            {
                ev(this, new DataSourceCollectionChangedEventArgs() { ItemsAdded = new SimulatedObservationSource[] { simulation } });
            }
        }

        private void NotifySimulationRemoved(SimulatedObservationSource simulation)
        {
            var ev = this.CollectionChanged;
            if (ev != null)
            {
                ev(this, new DataSourceCollectionChangedEventArgs() { ItemsRemoved = new SimulatedObservationSource[] { simulation } });
            }
        }

        /// <summary>
        /// A change to any one simulation rewrites the config file for all of them.
        /// </summary>
        private void OnSimulationConfigChanged(object sender, EventArgs e)
        {
            SaveConfig();
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// Any exception from wrapping the strategy or from Add is swallowed, so the caller gets no
        /// sign that the simulation was not added.
        /// </summary>
        internal void AddSimulation(ISimulationStrategy simulationStrategy)
        {
            try
            {
                var newSimObsSource = new SimulatedObservationSource(simulationStrategy);
                Add(newSimObsSource);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The new simulation is loaded and started before it is listed, attached, announced and
        /// subscribed; it is then saved while still under the lock.
        /// </summary>
        internal void Add(SimulatedObservationSource simulation)
        {
            lock (padlock)
            {
                simulation.Load();
                simulation.OnLoaded();

                simulations.Add(simulation);
                dataSource.AddChild(simulation.DataSource);
                NotifySimulationAdded(simulation);
                simulation.ConfigChanged += OnSimulationConfigChanged;

                SaveConfig();
            }
        }

        internal void Remove(SimulatedObservationSource simulation)
        {
            lock (padlock)
            {
                // Unsubscribing first means a ConfigChanged raised during teardown no longer
                // triggers SaveConfig; the save at the end writes the list without this
                // simulation.
                simulation.ConfigChanged -= OnSimulationConfigChanged;
                simulation.Unload();
                simulation.OnUnloaded();

                simulations.Remove(simulation);
                dataSource.RemoveChild(simulation.DataSource);
                NotifySimulationRemoved(simulation);

                SaveConfig();
            }
        }
        #endregion
        
        #region Overrides

        public override void Load()
        {
            this.simulations = new List<SimulatedObservationSource>();
            // The category Guid is generated from a fixed string, so the parent data source keeps
            // the same identity on every run.
            dataSource = NavViewCore.Observations.DataSourceFactory.Create(new Common.Helpers.UniqueCategory(Strings.Simulation, Common.Helpers.GuidHelpers.GenerateDeterministicGuid("Simulations")));
            LoadConfig();
            foreach (var simulation in simulations)
            {
                // Simulations read from config get Load here but OnLoaded only later, after their
                // state is restored, whereas Add calls both at once.
                simulation.Load();
                dataSource.AddChild(simulation.DataSource);
                simulation.ConfigChanged += OnSimulationConfigChanged;
            }

            // Registered only after every child is attached, so the service receives the full
            // tree.
            RealTimeObservationService.Instance.AddDataSource(dataSource);
        }

        public override void OnLoaded()
        {
            // State is restored before any simulation's OnLoaded runs.
            LoadState(null);
            foreach (var simulation in simulations)
            {
                simulation.OnLoaded();
            }
        }

        public override void Unload()
        {
            // Saved first, while every simulation is still loaded; the list itself is kept until
            // OnUnloaded.
            SaveState(null);
            foreach (SimulatedObservationSource simulation in simulations)
            {
                simulation.ConfigChanged -= OnSimulationConfigChanged;
                simulation.Unload();
                dataSource.RemoveChild(simulation.DataSource);
            }
        }

        public override void OnUnloaded()
        {
            foreach (SimulatedObservationSource simulation in simulations)
            {
                simulation.OnUnloaded();
            }
            simulations.Clear();
            RealTimeObservationService.Instance.RemoveDataSource(dataSource);
            dataSource.Dispose();
            // With the data source null, Load must run again before Add or Remove can be used.
            dataSource = null;
        }

        public override void Initialize()
        {
            if (Explorer != null)
            {
                // First throws if the explorer has no item named Setup.
                var generalItem = Explorer.First(x => x.DisplayName == Framework.LocalizedResources.Strings.Setup);
                generalItem.Add(new ExplorerItem(@"Simulators", () => new SimulationsViewModel(this)) { }
                .WithUISymbol(IconSymbol.User.ToVisual()));
            }

            if (Ribbon != null)
            {
                var group = Ribbon.FindOrCreateGroup(Framework.LocalizedResources.Strings.Setup, Framework.LocalizedResources.Strings.ConfigureGroup, 0);

                // The same pack-URI icon from the resource library assembly serves as both the
                // button image and the tooltip image.
                BitmapImage simulationImage = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Port.png"));

                group.ControlDataCollection.Add(new ButtonData
                {
                    Label = LocalizedResources.Strings.Simulations,
                    Command = new DelegateResultCommand(AddSimulationsView, CanAddSimulationsView),
                    SmallImageSource = simulationImage,
                    ToolTipTitle = LocalizedResources.Strings.ConfigureSimulationToolTipTitle,
                    ToolTipDescription = LocalizedResources.Strings.ConfigureSimulationToolTipDescription,
                    ToolTipImageSource = simulationImage,
                    KeyTip = "V"
                });
            }
        }


        /// <summary>
        /// Yields a single result, which shows a new SimulationsViewModel as a tool;
        /// CanAddSimulationsView always returns true.
        /// </summary>
        public IEnumerable<IResult> AddSimulationsView()
        {
            yield return Show.Tool(new SimulationsViewModel(this));
        }

        private bool CanAddSimulationsView()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Recreates only the simulations view, ignoring contentId; any other type gets null.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(SimulationsViewModel))
            {
                return new SimulationsViewModel(this);
            }
            return null;
        }

        #region ISimulationProvider

        public IEnumerable<ISimulationStrategy> SimulationStrategies
        {
            get
            {
                // Goes through the locked snapshot and copies the result into a new list, so later
                // Add or Remove calls do not change what the caller holds.
                return this.Simulations.Select(i => i.SimulationStrategy).ToList();
            }
        }
        #endregion
    }
}
