/*
 * Keeps the project's subsea structures, jumpers, CATs and pressure caps in memory, stores each
 * list in its own XML file under the project's metrology folder, and exposes the lists through the
 * exported service and provider interfaces. Load creates the four lists and reads the files, then
 * builds the 2D, 3D and 3Dx map view models and the guidance targets, all of which take this
 * module as their source. Add, Remove and Set methods change the lists under one shared lock and
 * then raise events that are handed to the application dispatcher. Saving serializes a list under
 * that lock and writes it through a temporary file, and structure and jumper files are also
 * reported to an optional change monitor. Initialize adds menu, ribbon and explorer entries that
 * open tool views or run the licensed import. The lists stay null until Load runs, so Load must
 * come before any other use.
 */
namespace ElleVo.SubseaStructures
{
    using Caliburn.Micro;
    using Common;
    using Common.Commands;
    using Common.Extensions;
    using Common.Interfaces;
    using Configuration.License;
    using Events;
    using Framework;
    using Framework.Framework;
    using Framework.LocalizedResources;
    using Framework.Results;
    using Import;
    using Maps3DX.Data;
    using Modules.Explorer.Models;
    using Modules.Menu.Models;
    using Modules.Ribbon.Models;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;
    using System.Xml.Linq;
    using ViewModels;
    using Application = System.Windows.Application;
    using MessageBoxButton = Framework.MessageBoxButton;

    /// <summary>
    /// The Subsea Structures module.
    /// </summary>
    [Export(typeof(IModule))]
    [Export(typeof(ISubseaStructuresService))]
    [Export(typeof(IStructuresProvider))]
    [Export(typeof(IJumpersProvider))]
    [Export(typeof(ICatsProvider))]
    [Export(typeof(IPressureCapsProvider))]
    [Export(typeof(IThreeDObjectProvider))]
    [ModuleMetadata(500)]
    public class SubseaStructuresModule : ModuleBase, ISubseaStructuresService, IStructuresService, IStructuresProvider, IJumpersService, IJumpersProvider, ICatsService, ICatsProvider, IPressureCapsService, IPressureCapsProvider, IThreeDObjectProvider
    {
        /// <summary>
        /// Subfolder name that MetrologyDirectory appends to the project folder; every data file
        /// lives there.
        /// </summary>
        private const string MetrologyFolder = "Metrology";
        /// <summary>
        /// Key that identifies the structures data set to the change monitor; the Structures and
        /// Piles documents are both reported under it.
        /// </summary>
        internal static Guid StructuresUniqueId = new Guid("5FEE9E04-95B7-4346-81B9-DDBE9BF3D010");
        /// <summary>
        /// Key that identifies the jumpers data set to the change monitor.
        /// </summary>
        internal static Guid JumpersUniqueId = new Guid("767F1303-3186-4864-A1A5-6486E89F4CE9");

        /// <summary>
        /// File names, each combined with MetrologyDirectory. Piles.xml is only read: its entries
        /// join the structures list, and SaveStructures writes them back into Structures.xml.
        /// </summary>
        internal const string JumpersFilename = "Jumpers.xml";
        internal const string StructuresFilename = "Structures.xml";
        internal const string PilesFilename = "Piles.xml";
        internal const string CatsFilename = "Cats.xml";
        internal const string PressureCapsFilename = "PressureCaps.xml";
        /// <summary>
        /// One lock shared by all four lists. Add and Remove methods and the serialize loops in the
        /// save methods take it, so a save sees either all or none of a concurrent add or remove.
        /// </summary>
        private readonly object syncLock = new object();
        /// <summary>
        /// Null until Load creates the list. The public list properties return an empty array in
        /// that case.
        /// </summary>
        private List<Structure> structures;
        private List<Jumper> jumpers;
        private List<Cat> cats;
        private List<PressureCap> pressureCaps;

        /// <summary>
        /// Map view models are built in Load with this module as their source. Within this class
        /// they are touched only there and in OnUnloaded, where they are disposed.
        /// </summary>
        private StructuresMapCollectionViewModel structuresMapViewModel;
        private JumpersMapCollectionViewModel jumpersMapViewModel;
        private CatsMapCollectionViewModel catsMapViewModel;
        private PressureCapsMapCollectionViewModel pressureCapsMapCollectionViewModel;
        private StructuresMap3DCollectionViewModel structuresMap3DViewModel;
        private JumpersMap3DCollectionViewModel jumpersMap3DViewModel;
        private StructuresMap3DxCollectionViewModel structuresMap3DxViewModel;
        private JumpersMap3DxCollectionViewModel jumpersMap3DxViewModel;
        /// <summary>
        /// Created in Load and disposed in Unload, not OnUnloaded like the view models.
        /// </summary>
        private StructureGuidanceTargets structuresGuidance;

        /// <summary>
        /// AllowDefault lets composition leave this null when no IMonitorChanges export exists,
        /// which is why every notification checks it first.
        /// </summary>
        [Import(AllowDefault = true)]
        private IMonitorChanges changeMonitor;

        /// <summary>
        /// Required import. Import reads the feature flag and the license state from it.
        /// </summary>
        [Import]
        private IAppConfiguration appConfig;

        #region Jumpers

        /// <summary>
        /// The file path to the Jumpers XML file.
        /// </summary>
        public string JumpersFilePath
        {
            // Recomputed on each read from the current project folder; for a project folder Proj
            // this yields Proj\Metrology\Jumpers.xml.
            get { return Path.Combine(MetrologyDirectory, JumpersFilename); }
        }
        /// <summary>
        /// Saves Jumpers to the default file in the project directory.
        /// </summary>
        public void SaveJumpers()
        {
            // Default overload, also called by SetJumpers after it syncs the list.
            this.SaveJumpers(this.JumpersFilePath);
        }

        /// <summary>
        /// Saves Jumpers to the specified XML file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void SaveJumpers(string filePath)
        {
            // Every failure here, including directory creation, writing, replacing and the monitor
            // call, is only traced. The caller gets no exception and no result.
            try
            {
                // Creates the metrology folder on a project's first save; it does nothing when the
                // folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                // The new document is written to a temporary file and then replaces the existing
                // file, so a failure leaves the old file in place.

                var xml = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("Seabed Suite Jumpers"));
                // The loaders select the root and its children by name only and do not read this
                // Version attribute.
                var xmlJumpers = new XElement("Jumpers",
                        new XAttribute("Version", "1.0"));
                // The lock covers only serialization into the in-memory element. Disk writing
                // happens after it is released.
                lock (syncLock)
                {
                    foreach (var item in jumpers)
                    {
                        // A jumper that throws during serialization is left out of the file, and
                        // the remaining jumpers are still written.
                        try
                        {
                            xmlJumpers.Add(item.ToXElement("Jumper"));
                        }
                        catch
                        {

                        }
                    }
                }
                // The root is attached outside the lock because the element tree is local to this
                // call.
                xml.Add(xmlJumpers);
                // The write goes through a .tmp file in SaveXmlFile. If it throws, the monitor
                // below is not notified.
                SaveXmlFile(xml, filePath);

                // The monitor receives the same document that was just written, keyed by
                // JumpersUniqueId.
                if (changeMonitor != null)
                {
                    changeMonitor.NotifyOfChange(JumpersUniqueId, xml);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to save jumpers: {0}", e.Message));
            }
        }

        /// <summary>
        /// Loads Jumpers from the specified XML file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void LoadJumpers(string filePath)
        {
            // A missing file leaves the list untouched and raises no event and no monitor call.
            if (File.Exists(filePath))
            {
                try
                {
                    // Malformed XML throws here and is traced by the outer catch, so nothing from
                    // the file is loaded.
                    var xml = XDocument.Load(filePath);
                    // The root must be named Jumpers. Any other root makes the file be ignored
                    // without a trace or a notification.
                    var xmlJumpers = xml.Element("Jumpers");
                    if (xmlJumpers != null)
                    {
                        // Merges into the existing list instead of replacing it; entries already
                        // present stay.
                        LoadJumpers(xmlJumpers);
                        // The monitor is told only after the elements have been merged into the
                        // list.
                        if (changeMonitor != null)
                        {
                            changeMonitor.NotifyOfChange(JumpersUniqueId, xml);
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Failed to load jumpers: {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Loads Jumpers from the specified XML element.
        /// </summary>
        /// <param name="jumpersElement">The XML element.</param>
        public void LoadJumpers(XElement jumpersElement)
        {
            // A null element makes no change.
            if (jumpersElement != null)
            {
                // Only direct children named Jumper are read. Deeper or differently named elements
                // are skipped.
                var jumpersElements = jumpersElement.Elements("Jumper");
                foreach (var item in jumpersElements)
                {
                    this.LoadJumper(item);
                }
            }
        }

        /// <summary>
        /// Parses one element with Jumper.Create and adds the result only when no jumper with the
        /// same Id is already listed. Example: if the list holds Id 7 and the file has 7 and 9,
        /// only 9 is appended.
        /// </summary>
        private void LoadJumper(XElement element)
        {
            if (element == null)
            {
                return;
            }

            try
            {
                var item = Jumper.Create(element);
                if (item != null)
                {
                    // Linear search by Id for each element, so loading n jumpers costs up to n²
                    // comparisons.
                    var anyMatching = jumpers.FirstOrDefault(i => i.Id == item.Id);
                    if (anyMatching == null)
                    {
                        jumpers.Add(item);
                    }
                }
                NotifyJumperAdded(item);
            }
            catch (Exception e)
            {
                // A bad element is traced and skipped, and the caller's loop continues with the
                // next one.
                Trace.WriteLine("Failed to load jumper: " + e.Message);
            }
        }
        #endregion

        #region Structures

        /// <summary>
        /// The file path to the Structures XML file.
        /// </summary>
        public string StructuresFilePath
        {
            // Default location for the structures file, written by SaveStructures() and read by
            // Load.
            get { return Path.Combine(MetrologyDirectory, StructuresFilename); }
        }

        /// <summary>
        /// The file path to the Piles XML file.
        /// </summary>
        public string PilesFilePath
        {
            // Read by Load after the structures file; there is no matching save path.
            get { return Path.Combine(MetrologyDirectory, PilesFilename); }
        }

        /// <summary>
        /// Saves Structures to the default file in the project directory.
        /// </summary>
        public void SaveStructures()
        {
            // Default overload, also called by SetStructures after it syncs the list.
            this.SaveStructures(this.StructuresFilePath);
        }

        /// <summary>
        /// Saves Structures to the specified XML file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void SaveStructures(string filePath)
        {
            // As for jumpers, every failure is traced and swallowed, so callers cannot tell
            // whether the save succeeded.
            try
            {
                // Ensures the metrology folder exists before the temporary file is written into
                // it.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                // Write-then-replace: if saving fails, the existing Structures.xml is kept.

                var xml = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("Seabed Suite Structures"));
                var xmlStructures = new XElement("Structures",
                        new XAttribute("Version", "1.0"));
                // The lock keeps the list from changing while it is being serialized.
                lock (syncLock)
                {
                    foreach (var item in structures)
                    {
                        try
                        {
                            // A structure that throws during serialization is silently left out of
                            // the saved file.
                            xmlStructures.Add(item.ToXElement("Structure"));
                        }
                        catch
                        {

                        }
                    }
                }
                xml.Add(xmlStructures);
                SaveXmlFile(xml, filePath);

                // The written document is reported under StructuresUniqueId after the file is in
                // place.
                if (changeMonitor != null)
                {
                    changeMonitor.NotifyOfChange(StructuresUniqueId, xml);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to save structures: {0}", e.Message));
            }
        }

        /// <summary>
        /// Loads Structures from the specified XML file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void LoadStructures(string filePath)
        {
            // A missing Structures.xml is normal for a new project and leaves the list empty.
            if (File.Exists(filePath))
            {
                try
                {
                    var xml = XDocument.Load(filePath);
                    // The root must be named Structures; any other root skips the file without a
                    // notification.
                    var xmlStructures = xml.Element("Structures");
                    if (xmlStructures != null)
                    {
                        LoadStructures(xmlStructures);
                        if (changeMonitor != null)
                        {
                            changeMonitor.NotifyOfChange(StructuresUniqueId, xml);
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Failed to load structures: {0}", e.Message));
                }
            }
        }
        /// <summary>
        /// Loads Piles from the specified XML file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void LoadPiles(string filePath)
        {
            // Reads a Piles.xml file whose root is Piles and whose children are Pile. Each child
            // goes through the same Structure parsing as a structure.
            if (File.Exists(filePath))
            {
                try
                {
                    var xml = XDocument.Load(filePath);
                    var xmlPiles = xml.Element("Piles");
                    if (xmlPiles != null)
                    {
                        LoadPiles(xmlPiles);
                        if (changeMonitor != null)
                        {
                            // Reported under StructuresUniqueId because piles are merged into the
                            // structures list.
                            changeMonitor.NotifyOfChange(StructuresUniqueId, xml);
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Failed to load piles: {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Loads Structures from the specified XML element.
        /// </summary>
        /// <param name="structuresElement">The XML element.</param>
        public void LoadStructures(XElement structuresElement)
        {

            // The caller must pass a non-null element, because Elements on null throws. The
            // file-path overload checks this first.
            var structureElements = structuresElement.Elements("Structure");
            foreach (var item in structureElements)
            {
                this.LoadStructure(item);
            }
        }

        /// <summary>
        /// Pile elements go through LoadStructure, so the duplicate-Id check covers both files.
        /// Load reads structures first, so a pile whose Id matches a loaded structure is skipped.
        /// </summary>
        public void LoadPiles(XElement pilesElement)
        {
            var structureElements = pilesElement.Elements("Pile");
            foreach (var item in structureElements)
            {
                this.LoadStructure(item);
            }
        }

        /// <summary>
        /// Creates a Structure from the element and appends it unless a structure with the same Id
        /// is already in the list. Any exception is traced and that element is skipped.
        /// </summary>
        private void LoadStructure(XElement structureElement)
        {
            try
            {
                var item = Structure.Create(structureElement);
                if (item != null)
                {
                    // Duplicates are detected by Id, not by reference or content, so a later
                    // element with a known Id never replaces the earlier entry.
                    var anyMatching = structures.FirstOrDefault(i => i.Id == item.Id);
                    if (anyMatching == null)
                    {
                        structures.Add(item);
                    }
                }
                NotifyStructureAdded(item);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to load structure: {0}", e.Message));
            }
        }
        #endregion Structures

        #region Cats

        /// <summary>
        /// Default location used by SaveCats() and by Load.
        /// </summary>
        private string CatsFilePath
        {
            get
            {
                return Path.Combine(MetrologyDirectory, CatsFilename);
            }
        }
        /// <summary>
        /// Writes the cats list to the default file in the metrology folder.
        /// </summary>
        public void SaveCats()
        {
            SaveCats(CatsFilePath);
        }

        public void SaveCats(string filePath)
        {

            // Failures are traced only; nothing is reported to the caller.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                // Write-then-replace as for jumpers. Cats raise no change-monitor notification on
                // save.

                var xml = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("Seabed Suite Cats"));
                // Root element name and child name Cat must match what LoadCats selects.
                var catsElement = new XElement("Cats",
                        new XAttribute("Version", "1.0"));
                lock (syncLock)
                {
                    foreach (var item in cats)
                    {
                        try
                        {
                            // A cat that throws during serialization is left out and the rest are
                            // saved.
                            catsElement.Add(item.ToXElement("Cat"));
                        }
                        catch
                        {

                        }
                    }
                }
                xml.Add(catsElement);
                SaveXmlFile(xml, filePath);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to save cats: {0}", e.Message));
            }
        }

        public void LoadCats(string filePath)
        {
            // A missing file leaves the cats list unchanged and raises no event.
            if (File.Exists(filePath))
            {
                try
                {
                    var xml = XDocument.Load(filePath);
                    var catsElement = xml.Element("Cats");
                    if (catsElement != null)
                    {
                        // Only direct Cat children are read.
                        var items = catsElement.Elements("Cat");
                        foreach (var item in items)
                        {
                            try
                            {
                                // CatFactory.Create may return null, and such elements are skipped
                                // without a trace.
                                var catItem = CatFactory.Create(item);
                                if (catItem != null)
                                {
                                    // Appended with no Id check, so each Cat element in the file
                                    // becomes a new entry.
                                    cats.Add(catItem);
                                }
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(string.Format("Failed to load cat: {0}", e.Message));
                            }
                        }
                        // One CatsChanged event after the batch instead of a CatAdded per item. It
                        // is raised even when the root has no Cat children, but not when the root
                        // is missing.
                        NotifyCatsChanged();
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Failed to load cats: {0}", e.Message));
                }
            }
        }

        #endregion

        #region PressureCaps

        /// <summary>
        /// Default location used by SavePressureCaps() and by Load.
        /// </summary>
        private string PressureCapsFilePath
        {
            get
            {
                return Path.Combine(MetrologyDirectory, PressureCapsFilename);
            }
        }
        /// <summary>
        /// Writes the pressure caps list to the default file in the metrology folder.
        /// </summary>
        public void SavePressureCaps()
        {
            SavePressureCaps(PressureCapsFilePath);
        }

        public void SavePressureCaps(string filePath)
        {

            // Failures are traced only; the caller is not told.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                // Write-then-replace. Pressure caps raise no change-monitor notification on save.

                var xml = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("Seabed Suite PressureCaps"));
                // Root and child names here must match those LoadPressureCaps selects.
                var pressureCapsElement = new XElement("PressureCaps",
                        new XAttribute("Version", "1.0"));
                lock (syncLock)
                {
                    foreach (var item in pressureCaps)
                    {
                        try
                        {
                            // A pressure cap that throws during serialization is left out of the
                            // file.
                            pressureCapsElement.Add(item.ToXElement("PressureCap"));
                        }
                        catch
                        {

                        }
                    }
                }
                xml.Add(pressureCapsElement);
                SaveXmlFile(xml, filePath);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to save pressureCaps: {0}", e.Message));
            }
        }

        public void LoadPressureCaps(string filePath)
        {
            // A missing file leaves the list unchanged and raises no event.
            if (File.Exists(filePath))
            {
                try
                {
                    var xml = XDocument.Load(filePath);
                    var pressureCapsElement = xml.Element("PressureCaps");
                    if (pressureCapsElement != null)
                    {
                        var items = pressureCapsElement.Elements("PressureCap");
                        foreach (var item in items)
                        {
                            try
                            {
                                // Null results from the factory are skipped without a trace.
                                var pressureCapItem = PressureCapFactory.Create(item);
                                if (pressureCapItem != null)
                                {
                                    // Appended with no Id check, so each PressureCap element adds
                                    // an entry.
                                    pressureCaps.Add(pressureCapItem);
                                }
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(string.Format("Failed to load pressureCap: {0}", e.Message));
                            }
                        }
                        // A single PressureCapsChanged event follows the batch; it is raised only
                        // when the PressureCaps root was found.
                        NotifyPressureCapsChanged();
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Failed to load pressureCaps: {0}", e.Message));
                }
            }
        }

        #endregion

        /// <summary>
        /// Writes to a temporary file beside the target and then swaps it in, so a failed XML write
        /// leaves the previous file intact. Exceptions are not caught here and reach the calling
        /// save method's catch.
        /// </summary>
        private static void SaveXmlFile(XDocument xml, string filePath)
        {
            // For Jumpers.xml the temporary file is Jumpers.xml.tmp; a leftover .tmp from an
            // earlier run is overwritten by Save.
            var tempPath = filePath + ".tmp";
            xml.Save(tempPath);
            // File.Replace needs an existing destination, so the first save into a project takes
            // the Move branch.
            if (File.Exists(filePath))
            {
                // A null backup name means no backup copy of the old file is kept.
                File.Replace(tempPath, filePath, null);
            }
            else
            {
                // Used only when no target exists yet. File.Move throws if the destination appears
                // in the meantime, and that error goes to the caller's catch.
                File.Move(tempPath, filePath);
            }
        }

        /// <summary>
        /// Gets the metrology directory of the current project.
        /// </summary>
        public static string MetrologyDirectory
        {
            // Static and recomputed on every read from Config.LocalConfigProjectFolder, so all
            // file paths follow the current project.
            get { return Path.Combine(Config.LocalConfigProjectFolder, MetrologyFolder); }
        }

        /// <summary>
        /// Gets a read-only list of Structures.
        /// </summary>
        public IList<Structure> Structures
        {
            get
            {
                if (structures != null)
                {
                    // AsReadOnly wraps the live list instead of copying it, so later adds and
                    // removes show through to anyone holding the result.
                    return structures.AsReadOnly();
                }
                // Before Load, callers get an empty array instead of null.
                return new Structure[0];
            }
        }


        /// <summary>
        /// Builds a new list on each read with all structures followed by all jumpers. Cats and
        /// pressure caps are not included. It reads the lists directly, so Load must have run
        /// first.
        /// </summary>
        public IList<IThreeDObject> Objects
        {
            get
            {
                // A fresh list per call, so callers may change it without affecting the module.
                List<IThreeDObject> objects = new List<IThreeDObject>();
                foreach (var structure in structures)
                {
                    objects.Add(structure);
                }
                foreach (var jumper in jumpers)
                {
                    objects.Add(jumper);
                }
                return objects;
            }
        }
        /// <summary>
        /// Gets a read-only list of Jumpers.
        /// </summary>
        public IList<Jumper> Jumpers
        {
            get
            {
                if (jumpers != null)
                {
                    // A read-only wrapper over the live jumpers list.
                    return jumpers.AsReadOnly();
                }
                // Empty array before Load creates the list.
                return new Jumper[0];
            }
        }

        /// <summary>
        /// Gets a read-only list of Cats.
        /// </summary>
        public IList<Cat> Cats
        {
            get
            {
                if (cats != null)
                {
                    // A read-only wrapper over the live cats list.
                    return cats.AsReadOnly();
                }
                // Empty array before Load creates the list.
                return new Cat[0];
            }
        }

        /// <summary>
        /// Gets a read-only list of pressureCaps.
        /// </summary>
        public IList<PressureCap> PressureCaps
        {
            get
            {
                if (pressureCaps != null)
                {
                    // A read-only wrapper over the live pressure caps list.
                    return pressureCaps.AsReadOnly();
                }
                // Empty array before Load creates the list.
                return new PressureCap[0];
            }
        }

        /// <summary>
        /// Sets the available <see cref="Structure"/>s to display.
        /// </summary>
        public void SetStructures(IReadOnlyList<StructureConfig> items)
        {
            // Pairs existing structures with the new configs by Id. A pair that lacks a structure
            // creates one, a pair that lacks a config removes the structure, and a full pair
            // updates it. Example: existing Ids {1,2} with configs {2,3} removes 1, updates 2 and
            // creates 3.
            var unions = structures.FullOuterJoin(items,
                (structure, config) => structure.Id == config.Id);

            // ToList evaluates the whole join first, because AddStructure and RemoveStructure
            // change the list the join reads from.
            foreach (var (structure, config) in unions.ToList())
            {
                if (structure == null)
                {
                    Structure structureItem = new Structure(config);
                    AddStructure(structureItem);
                }
                else if (config == null)
                {
                    RemoveStructure(structure);
                }
                else
                {
                    structure.UpdateConfig(config, false);
                }
            }
            // Saves after every call, even when nothing changed, so the file matches the synced
            // list.
            SaveStructures();
        }

        /// <summary>
        /// Appends without checking Ids, unlike file loading. The event is raised after the lock is
        /// released.
        /// </summary>
        public void AddStructure(Structure item)
        {
            if (item == null)
            {
                return;
            }
            lock (syncLock)
            {
                structures.Add(item);
            }
            NotifyStructureAdded(item);
        }

        /// <summary>
        /// StructureRemoved is raised only when List.Remove found the item, so removing an unknown
        /// item is silent.
        /// </summary>
        public void RemoveStructure(Structure item)
        {
            if (item == null)
            {
                return;
            }
            bool found = false;
            lock (syncLock)
            {
                found = structures.Remove(item);
            }
            if (found)
            {
                NotifyStructureRemoved(item);
            }
        }

        /// <summary>
        /// Appends without an Id check and raises JumperAdded after the lock is released.
        /// </summary>
        public void AddJumper(Jumper item)
        {
            if (item == null)
            {
                return;
            }
            lock (syncLock)
            {
                jumpers.Add(item);
            }
            NotifyJumperAdded(item);
        }

        /// <summary>
        /// JumperRemoved is raised only when the item was actually in the list.
        /// </summary>
        public void RemoveJumper(Jumper item)
        {
            if (item == null)
            {
                return;
            }
            bool found = false;
            lock (syncLock)
            {
                found = jumpers.Remove(item);
            }
            if (found)
            {
                NotifyJumperRemoved(item);
            }
        }

        /// <summary>
        /// Sets the available <see cref="Jumpers"/>s to display.
        /// </summary>
        public void SetJumpers(IReadOnlyList<JumperConfig> items)
        {
            // Same by-Id reconciliation as SetStructures: missing jumpers are created, unmatched
            // jumpers removed and matched ones updated.
            var unions = jumpers.FullOuterJoin(items,
                (jumper, config) => jumper.Id == config.Id);

            // The join is materialized before AddJumper and RemoveJumper change the list it reads.
            foreach (var (jumper, config) in unions.ToList())
            {
                if (jumper == null)
                {
                    Jumper jumperItem = new Jumper(config);
                    AddJumper(jumperItem);
                }
                else if (config == null)
                {
                    RemoveJumper(jumper);
                }
                else
                {
                    jumper.UpdateConfig(config, false);
                }
            }
            // Always saves afterwards, so Jumpers.xml reflects the synced list.
            SaveJumpers();
        }

        /// <summary>
        /// Appends without an Id check and raises CatAdded after the lock is released.
        /// </summary>
        public void AddCat(Cat item)
        {
            if (item == null)
            {
                return;
            }
            lock (syncLock)
            {
                cats.Add(item);
            }
            NotifyCatAdded(item);
        }

        /// <summary>
        /// CatRemoved is raised only when the item was found and removed.
        /// </summary>
        public void RemoveCat(Cat item)
        {
            if (item == null)
            {
                return;
            }
            bool found = false;
            lock (syncLock)
            {
                found = cats.Remove(item);
            }
            if (found)
            {
                NotifyCatRemoved(item);
            }
        }

        /// <summary>
        /// Appends without an Id check and raises PressureCapAdded after the lock is released.
        /// </summary>
        public void AddPressureCap(PressureCap item)
        {
            if (item == null)
            {
                return;
            }
            lock (syncLock)
            {
                pressureCaps.Add(item);
            }
            NotifyPressureCapAdded(item);
        }

        /// <summary>
        /// PressureCapRemoved is raised only when the item was found and removed.
        /// </summary>
        public void RemovePressureCap(PressureCap item)
        {
            if (item == null)
            {
                return;
            }
            bool found = false;
            lock (syncLock)
            {
                found = pressureCaps.Remove(item);
            }
            if (found)
            {
                NotifyPressureCapRemoved(item);
            }
        }
        /// <summary>
        /// Occurs when Jumpers has changed.
        /// </summary>
        public event EventHandler<EventArgs> JumpersChanged;

        #region Event Notifiers
        /// <summary>
        /// Each notifier follows one pattern: copy the delegate to a local so an unsubscribe in
        /// between cannot null it, pass the call to the application dispatcher, and swallow any
        /// exception a handler throws. It needs Application.Current to be non-null.
        /// </summary>
        internal void NotifyJumpersChanged()
        {
            var handler = JumpersChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Occurs when a jumper has been added.
        /// </summary>
        public event EventHandler<JumperEventArgs> JumperAdded;
        /// <summary>
        /// Passing the Jumper where JumperEventArgs is expected compiles only through an implicit
        /// conversion on that type. The item is captured by the lambda for the dispatched call.
        /// </summary>
        internal void NotifyJumperAdded(Jumper item)
        {
            var handler = JumperAdded;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, item);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Occurs when a jumper has been removed.
        /// </summary>
        public event EventHandler<JumperEventArgs> JumperRemoved;
        /// <summary>
        /// Raised only by RemoveJumper after a successful removal.
        /// </summary>
        internal void NotifyJumperRemoved(Jumper item)
        {
            var handler = JumperRemoved;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, item);
                    }
                    catch
                    {
                    }
                });
            }
        }
        /// <summary>
        /// Occurs when Structures has changed.
        /// </summary>
        public event EventHandler<EventArgs> StructuresChanged;

        /// <summary>
        /// Raised through the dispatcher with empty arguments; handler exceptions are discarded.
        /// </summary>
        internal void NotifyStructuresChanged()
        {
            var handler = StructuresChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Occurs when a structure has been added.
        /// </summary>
        public event EventHandler<StructureEventArgs> StructureAdded;
        /// <summary>
        /// Raised after AddStructure and after each structure element parsed from a file.
        /// </summary>
        internal void NotifyStructureAdded(Structure item)
        {
            var handler = StructureAdded;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, item);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Occurs when a structure has been removed.
        /// </summary>
        public event EventHandler<StructureEventArgs> StructureRemoved;
        /// <summary>
        /// Raised only by RemoveStructure after a successful removal.
        /// </summary>
        internal void NotifyStructureRemoved(Structure item)
        {
            var handler = StructureRemoved;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, item);
                    }
                    catch
                    {
                    }
                });
            }
        }
        /// <summary>
        /// Occurs when Cats has changed.
        /// </summary>
        public event EventHandler<EventArgs> CatsChanged;

        /// <summary>
        /// Raised once after a cats file is loaded, not for each item.
        /// </summary>
        internal void NotifyCatsChanged()
        {
            var handler = CatsChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Occurs when a Cat has been added.
        /// </summary>
        public event EventHandler<CatEventArgs> CatAdded;
        /// <summary>
        /// Raised by AddCat; file loading uses CatsChanged instead.
        /// </summary>
        internal void NotifyCatAdded(Cat item)
        {
            var handler = CatAdded;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, item);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Occurs when a Cat has been removed.
        /// </summary>
        public event EventHandler<CatEventArgs> CatRemoved;
        /// <summary>
        /// Raised only by RemoveCat after a successful removal.
        /// </summary>
        internal void NotifyCatRemoved(Cat item)
        {
            var handler = CatRemoved;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, item);
                    }
                    catch
                    {
                    }
                });
            }
        }
        /// <summary>
        /// Occurs when PressureCaps has changed.
        /// </summary>
        public event EventHandler<EventArgs> PressureCapsChanged;

        /// <summary>
        /// Raised once after a pressure caps file is loaded.
        /// </summary>
        internal void NotifyPressureCapsChanged()
        {
            var handler = PressureCapsChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Occurs when a PressureCap has been added.
        /// </summary>
        public event EventHandler<PressureCapEventArgs> PressureCapAdded;
        /// <summary>
        /// Raised by AddPressureCap; file loading uses PressureCapsChanged instead.
        /// </summary>
        internal void NotifyPressureCapAdded(PressureCap item)
        {
            var handler = PressureCapAdded;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, item);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Occurs when a PressureCap has been removed.
        /// </summary>
        public event EventHandler<PressureCapEventArgs> PressureCapRemoved;
        /// <summary>
        /// Raised only by RemovePressureCap after a successful removal.
        /// </summary>
        internal void NotifyPressureCapRemoved(PressureCap item)
        {
            var handler = PressureCapRemoved;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, item);
                    }
                    catch
                    {
                    }
                });
            }
        }
        #endregion

        #region Module Members

        /// <inheritdoc />
        public override void Load()
        {
            // Fresh lists on every Load, replacing any earlier ones, so loaded data never piles
            // onto a previous project.
            this.structures = new List<Structure>();
            this.jumpers = new List<Jumper>();
            this.cats = new List<Cat>();
            this.pressureCaps = new List<PressureCap>();

            // Structures load before piles, so a structure keeps its place when a pile has the
            // same Id.
            this.LoadStructures(StructuresFilePath);
            this.LoadPiles(PilesFilePath);
            this.LoadJumpers(JumpersFilePath);
            this.LoadCats(CatsFilePath);
            this.LoadPressureCaps(PressureCapsFilePath);

            // The view models are built after the files are read, so they start from the loaded
            // contents.
            this.structuresMapViewModel = new StructuresMapCollectionViewModel(this);
            this.jumpersMapViewModel = new JumpersMapCollectionViewModel(this);
            this.catsMapViewModel = new CatsMapCollectionViewModel(this);
            this.pressureCapsMapCollectionViewModel = new PressureCapsMapCollectionViewModel(this);
            this.structuresMap3DViewModel = new StructuresMap3DCollectionViewModel(this);
            this.jumpersMap3DViewModel = new JumpersMap3DCollectionViewModel(this);
            this.structuresMap3DxViewModel = new StructuresMap3DxCollectionViewModel(this);
            this.jumpersMap3DxViewModel = new JumpersMap3DxCollectionViewModel(this);
            // The guidance targets get this module like the view models and are disposed
            // separately in Unload.
            this.structuresGuidance = new StructureGuidanceTargets(this);
        }

        /// <inheritdoc />
        public override void OnLoaded()
        {
        }

        /// <inheritdoc />
        public override void Unload()
        {
            // Only the guidance targets are disposed here; the view models and lists are released
            // in OnUnloaded.
            structuresGuidance.Dispose();
        }

        /// <inheritdoc />
        public override void OnUnloaded()
        {
            // Disposes every view model built in Load, which assumes Load ran first.
            this.structuresMapViewModel.Dispose();
            this.jumpersMapViewModel.Dispose();
            this.catsMapViewModel.Dispose();
            this.pressureCapsMapCollectionViewModel.Dispose();
            this.structuresMap3DViewModel.Dispose();
            this.jumpersMap3DViewModel.Dispose();
            this.structuresMap3DxViewModel.Dispose();
            this.jumpersMap3DxViewModel.Dispose();
            // Clearing raises no Removed or Changed events.
            if (structures != null) { structures.Clear(); }
            if (jumpers != null) { jumpers.Clear(); }
            if (cats != null) { cats.Clear(); }
            if (pressureCaps != null) { pressureCaps.Clear(); }
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            #region Menu
            // First throws when no top menu has the View header.
            if (this.Menu != null)
            {
                // The viewMenu property builds a new menu tree on each read.
                this.Menu.First(s => s.Header == Strings.ViewMenu).Add(this.viewMenu);
            }
            #endregion Menu

            #region Ribbon
            // Ribbon entries are added only when a ribbon is present.
            if (Ribbon != null)
            {
                // Finds or creates the group on the View tab; each button starts a coroutine that
                // opens a tool view.
                var tabGroup = Ribbon.FindOrCreateGroup(Strings.View, "Subsea Structures", 0);
                tabGroup.ControlDataCollection.Add(new ButtonData()
                {
                    Label = LocalizedResources.Strings.Structures,
                    Command = new DelegateResultCommand(AddStructuresView, CanAddStructuresView),
                    ToolTipTitle = "Display the subsea structures.",
                    ToolTipDescription = "Add a view of the subsea structures to the current workspace.",
                    KeyTip = "S"
                });
                tabGroup.ControlDataCollection.Add(new ButtonData()
                {
                    Label = LocalizedResources.Strings.Jumpers,
                    Command = new DelegateResultCommand(AddJumpersView, CanAddJumpersView),
                    ToolTipTitle = "Display the subsea jumpers.",
                    ToolTipDescription = "Add a view of the subsea jumpers to the current workspace.",
                    KeyTip = "J"
                });
                tabGroup.ControlDataCollection.Add(new ButtonData()
                {
                    Label = LocalizedResources.Strings.Cats,
                    Command = new DelegateResultCommand(AddCatsView, CanAddCatsView),
                    ToolTipTitle = "Display the CATs.",
                    ToolTipDescription = "Add a view of the CATs to the current workspace.",
                    KeyTip = "C"
                });
                // The Setup group's Import button shares ImportCommand with the menu entry.
                var setupGroup = Ribbon.FindOrCreateGroup(Strings.Setup, "Subsea Structures", 0);
                setupGroup.ControlDataCollection.Add(new ButtonData()
                {
                    Label = "Import",
                    Command = ImportCommand,
                    ToolTipTitle = "Import",
                    ToolTipDescription = "Import subsea structures from Metrology Calculator",
                    KeyTip = "I"
                });
            }
            #endregion Ribbon

            #region Explorer
            // First throws when no explorer item has the Setup display name.
            if (this.Explorer != null)
            {
                this.Explorer.First(x => x.DisplayName == Strings.Setup).Add(new SubseaStructuresExplorerItem(this));
            }
            #endregion Explorer
        }

        #endregion Module Members

        #region Menu
        /// <summary>
        /// A property that returns a new MenuItem with its children on each read, not a cached
        /// menu.
        /// </summary>
        private MenuItem viewMenu
        {
            get
            {
                var viewMenu = new MenuItem("Subsea Assets");
                
                viewMenu.Add(new CommandMenuItem("Import", ImportCommand));
                viewMenu.Add(new MenuItem("Structures",
                                    this.AddStructuresView,
                                    this.CanAddStructuresView));
                viewMenu.Add(new MenuItem("Jumpers",
                                        this.AddJumpersView,
                                        this.CanAddJumpersView));
                viewMenu.Add(new MenuItem("Cats",
                                        this.AddCatsView,
                                        this.CanAddCatsView));
                return viewMenu;
            }
        }

        #endregion Menu

        #region Commands
        /// <summary>
        /// A new RelayCommand on each read. It is always executable, and the license is checked
        /// only when Import runs.
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                return new RelayCommand(
                    param => this.Import()
                    , param => true);
            }
        }

        private void Import()
        {
            try
            {
                // Import needs both the subsea structures feature flag and a valid license;
                // otherwise the user sees a message.
                if (appConfig.AppFeatures.HasSubseaStructures && appConfig.LicenseInfo.IsLicensed)
                {
                    // The importer is given this module as its target service.
                    Importer.ImportV2(this);
                }
                else
                {
                    MessageBox.Show("No license for Subsea Structures Found");
                }

            }
            catch (Exception ex)
            {
                // Import errors are shown to the user rather than only traced.
                MessageBox.Show("Import Error: " + ex.Message, "Error", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// A coroutine that yields one result showing a new structures tool view each time it runs.
        /// </summary>
        private IEnumerable<IResult> AddStructuresView()
        {
            yield return Show.Tool(new StructuresViewModel(this));
        }

        /// <summary>
        /// Always true, so the structures view command is always enabled.
        /// </summary>
        private bool CanAddStructuresView()
        {
            return true;
        }

        /// <summary>
        /// Yields one result that opens a new jumpers tool view.
        /// </summary>
        private IEnumerable<IResult> AddJumpersView()
        {
            yield return Show.Tool(new JumpersViewModel(this));
        }

        /// <summary>
        /// Always true, so the jumpers view command is always enabled.
        /// </summary>
        private bool CanAddJumpersView()
        {
            return true;
        }

        /// <summary>
        /// Yields one result that opens a new CATs tool view.
        /// </summary>
        private IEnumerable<IResult> AddCatsView()
        {
            yield return Show.Tool(new CatsViewModel(this));
        }

        /// <summary>
        /// Always true, so the CATs view command is always enabled.
        /// </summary>
        private bool CanAddCatsView()
        {
            return true;
        }
        #endregion Commands
    }
}
