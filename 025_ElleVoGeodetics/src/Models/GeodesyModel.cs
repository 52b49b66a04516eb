/*
 * Holds a project's geodetic settings in private lists and keeps the datum transformations
 * consistent with them. A model comes from Default, FromConfig or FromOldConfig, which forwards to
 * FromConfig, and ToXElement writes the element that FromConfig reads. When systems change, the
 * mutators rebuild transformations through UpdateTransformations or UpdateVerticalTransformations,
 * which then hand a working transformation to each system through the Apply methods. Changing a
 * working system also refreshes the global unit settings and raises its own event. Every mutator
 * that changes state ends by raising Changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Units;

namespace ElleVo.Geodetics.Models
{
    /// <summary>
    /// The project geodesy: the horizontal and vertical reference systems in use, the working
    /// (projected) horizontal and working vertical system, the datum transformations that join
    /// every geographic base to the working one, the project center and the test points. Every
    /// change raises Changed so that the module can save Geodesy.xml.
    /// </summary>
    public class GeodesyModel : IGeodesy, IGeodesyModel
    {
        /// <summary>
        /// Identifies the geodesy settings to change monitors.
        /// </summary>
        public static readonly Guid UniqueId = new Guid("6C1F3E52-8B0A-4C5E-9D3B-2F7A51C0E4B9");

        /// <summary>
        /// The WGS 84 geographic 2D system, the system of GNSS positions.
        /// </summary>
        public const int Wgs84Code = 4326;

        /// <summary>
        /// WGS 84 / UTM zone 16N, the working system of a new project.
        /// </summary>
        public const int DefaultWorkingCode = 32616;

        #region EPSG data source information (set by EPSGContextFactory)

        /// <summary>
        /// These static properties are shared by every model instance and are not part of
        /// ToXElement's output; only the version number starts non-null.
        /// </summary>
        public static string EpsgDataSource { get; set; }
        public static string EpsgDataSourceFileName { get; set; }
        public static DateTime? EpsgVersionDate { get; set; }
        public static string EpsgVersionNumber { get; set; } = string.Empty;

        #endregion

        /// <summary>
        /// A process-wide cache of the default vertical systems, filled by
        /// CheckAndAddDefaultVerticalCrses. Default builds a new VerticalCrs from each entry, so
        /// the model does not hold the cached objects themselves.
        /// </summary>
        private static readonly List<VerticalCrs> defaultVerticalCrses = new List<VerticalCrs>();

        /// <summary>
        /// EPSG codes of the vertical systems that every project offers: mean sea level height and
        /// mean sea level depth.
        /// </summary>
        public static readonly IReadOnlyList<int> DefaultVerticalCrsCodes = new[] { 5714, 5715 };

        /// <summary>
        /// AddHorizontalCrs rejects, and FromConfig skips, a second system with a CrsCode already
        /// present.
        /// </summary>
        private readonly List<IHorizontalCrs> horizontalCrses = new List<IHorizontalCrs>();
        private readonly List<IVerticalCrs> verticalCrses = new List<IVerticalCrs>();
        /// <summary>
        /// One entry per geographic base other than the working system's base, each joining that
        /// base to the working base; UpdateTransformations rebuilds this list.
        /// </summary>
        private readonly List<Transformation> transformations = new List<Transformation>();
        /// <summary>
        /// One entry per vertical system other than the working one, each joining that system to
        /// the working vertical system.
        /// </summary>
        private readonly List<Transformation> verticalTransformations = new List<Transformation>();
        private readonly List<HorizontalCrsTestPoint> horizontalCrsTestPoints = new List<HorizontalCrsTestPoint>();
        private readonly List<VerticalCrsTestPoint> verticalCrsTestPoints = new List<VerticalCrsTestPoint>();

        /// <summary>
        /// Null in a bare new GeodesyModel until a factory or AssignFrom sets it; the Update and
        /// Apply methods return early while it is null.
        /// </summary>
        private IProjectedCrs working;
        private IVerticalCrs verticalCrs;
        private Geographic2D projectCenter = new Geographic2D(0.0, 0.0, Wgs84Code);

        public GeodesyModel()
        {
            // RowVersion starts empty rather than null, the same fallback that FromConfig and
            // ToXElement use.
            RowVersion = string.Empty;
        }

        #region Events

        /// <summary>
        /// Changed follows every state change; each of the three specific events is raised before
        /// Changed in the same call.
        /// </summary>
        public event EventHandler Changed;
        public event EventHandler<EventArgs<IProjectedCrs>> WorkingGeodeticsChanged;
        public event EventHandler<EventArgs<IVerticalCrs>> WorkingVerticalCrsChanged;
        public event EventHandler<EventArgs<Geographic2D>> ProjectCenterChanged;

        #endregion

        #region IGeodesyModel

        /// <summary>
        /// This class treats RowVersion as an opaque string: it only copies it between the XML,
        /// AssignFrom and this property, and never compares it.
        /// </summary>
        public string RowVersion { get; set; }

        #endregion

        #region IGeodesy

        /// <summary>
        /// Each list getter builds a new list on every call, so callers get a snapshot that later
        /// changes do not alter and that cannot modify the model.
        /// </summary>
        public IEnumerable<IHorizontalCrs> AllAvailableHorizontalCrs => horizontalCrses.ToList();

        /// <summary>
        /// Excludes any system that is also projected, leaving only purely geographic ones.
        /// </summary>
        public IEnumerable<IGeographic2DCrs> Geographic2DSystems => horizontalCrses.OfType<IGeographic2DCrs>().Where(i => !(i is IProjectedCrs)).ToList();

        public IEnumerable<IHorizontalCrs> HorizontalSystems => horizontalCrses.ToList();

        public IEnumerable<IProjectedCrs> ProjectedSystems => horizontalCrses.OfType<IProjectedCrs>().ToList();

        public Geographic2D ProjectCenter => projectCenter;

        public IEnumerable<IVerticalCrs> AvailableVerticalCrs => verticalCrses.ToList();

        public IVerticalCrs VerticalCrs => verticalCrs;

        /// <summary>
        /// Looked up by code on each get; it is null only if no WGS 84 system is in the list, which
        /// Default and FromConfig both prevent.
        /// </summary>
        public IGeographic2DCrs WGS84 => horizontalCrses.OfType<IGeographic2DCrs>().FirstOrDefault(i => i.CrsCode == Wgs84Code);

        public IProjectedCrs Working => working;

        public IEnumerable<Transformation> Transformations => transformations.ToList();

        /// <summary>
        /// These are read-only wrappers over the live lists: they show later updates, but callers
        /// cannot modify the lists through them.
        /// </summary>
        public IReadOnlyList<HorizontalCrsTestPoint> HorizontalCrsTestPoints => horizontalCrsTestPoints.AsReadOnly();

        public IReadOnlyList<VerticalCrsTestPoint> VerticalCrsTestPoints => verticalCrsTestPoints.AsReadOnly();

        #endregion

        #region Lists used by the configuration views

        /// <summary>
        /// Only instances of the concrete HorizontalCrs class are returned; other IHorizontalCrs
        /// implementations are left out.
        /// </summary>
        public IEnumerable<HorizontalCrs> HorizontalCrsSystems => horizontalCrses.OfType<HorizontalCrs>().ToList();

        public IEnumerable<VerticalCrs> VerticalCrsSystems => verticalCrses.OfType<VerticalCrs>().ToList();

        public IEnumerable<Transformation> VerticalTransformations => verticalTransformations.ToList();

        #endregion

        #region Factories

        /// <summary>
        /// A new project's geodesy: WGS 84, the default working projected system, the default
        /// vertical systems with mean sea level height as working, and the project center on the
        /// working system's central meridian at the equator.
        /// </summary>
        public static GeodesyModel Default()
        {
            var model = new GeodesyModel();
            model.horizontalCrses.Add(HorizontalCrsFactory.Create(Wgs84Code));
            // The cast assumes DefaultWorkingCode resolves to a projected system. Factory errors
            // propagate, because Default catches nothing.
            var workingCrs = (IProjectedCrs)HorizontalCrsFactory.Create(DefaultWorkingCode);
            model.horizontalCrses.Add(workingCrs);
            model.working = workingCrs;

            // The static cache is filled on first use. If no code resolves, it stays empty and the
            // fill is tried again on the next call.
            if (defaultVerticalCrses.Count == 0)
            {
                CheckAndAddDefaultVerticalCrses();
            }
            foreach (var crs in defaultVerticalCrses)
            {
                model.verticalCrses.Add(new VerticalCrs(crs.CoordinateReferenceSystem));
            }
            // Covers the case where no default code resolved, so a new model always has at least
            // one vertical system to make working.
            if (model.verticalCrses.Count == 0)
            {
                model.verticalCrses.Add(new VerticalCrs(Geodetics.VerticalCrs.Default.CoordinateReferenceSystem));
            }
            // This is 5714 when that code resolved on the cache's first fill, because the cache is
            // filled in DefaultVerticalCrsCodes order.
            model.verticalCrs = model.verticalCrses.First();

            // UTM zone 16 spans 90°W to 84°W, so its central meridian is 87°W; the -87.0 places
            // the center there at latitude 0.
            model.projectCenter = new Geographic2D(0.0, -87.0, Wgs84Code);
            // Null means there are no saved operation codes, so each transformation comes from an
            // EPSG search or is left undefined.
            model.UpdateTransformations(null);
            model.UpdateVerticalTransformations(null);
            return model;
        }

        /// <summary>
        /// Reads the element that ToXElement writes. Systems that can no longer be created are
        /// skipped with a trace; a missing working system throws.
        /// </summary>
        public static GeodesyModel FromConfig(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // A missing RowVersion attribute becomes an empty string, not null.
            var model = new GeodesyModel
            {
                RowVersion = (string)element.Attribute("RowVersion") ?? string.Empty
            };

            // Takes every Crs child of every HorizontalCrs section, merging the sections; when a
            // code repeats, only its first occurrence is kept.
            foreach (var e in element.Elements("HorizontalCrs").SelectMany(i => i.Elements("Crs")))
            {
                // Each entry is handled on its own: a missing or non-integer Code, or a code the
                // factory rejects, skips only that entry.
                try
                {
                    var code = (int)e.Attribute("Code");
                    if (model.horizontalCrses.All(i => i.CrsCode != code))
                    {
                        model.horizontalCrses.Add(HorizontalCrsFactory.Create(code));
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Geodesy: horizontal CRS {(string)e.Attribute("Code")} skipped. {ex.Message}");
                }
            }

            // WGS 84 is always present, since GNSS positions arrive in it.
            if (model.WGS84 == null)
            {
                // Inserted at the front, as in Default, where WGS 84 is added before the working
                // system.
                model.horizontalCrses.Insert(0, HorizontalCrsFactory.Create(Wgs84Code));
            }

            // A missing Working element or Code attribute gives null. A non-integer Code throws
            // FormatException, and nothing here catches it.
            var workingCode = (int?)element.Element("Working")?.Attribute("Code");
            if (workingCode == null)
            {
                throw new InvalidDataException("Geodesy configuration has no working horizontal CRS");
            }
            // A projected system with that code that was already loaded is reused. Otherwise the
            // system is created and appended, and its errors propagate. If the code names a
            // non-projected system, the cast throws InvalidCastException.
            model.working = model.horizontalCrses.OfType<IProjectedCrs>().FirstOrDefault(i => i.CrsCode == workingCode.Value);
            if (model.working == null)
            {
                model.working = (IProjectedCrs)HorizontalCrsFactory.Create(workingCode.Value);
                model.horizontalCrses.Add(model.working);
            }

            // Unlike the horizontal systems, each vertical system is built from its whole Crs
            // element rather than from the code alone.
            foreach (var e in element.Elements("VerticalCrs").SelectMany(i => i.Elements("Crs")))
            {
                try
                {
                    var code = (int)e.Attribute("Code");
                    if (model.verticalCrses.All(i => i.CrsCode != code))
                    {
                        model.verticalCrses.Add(new VerticalCrs(e));
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Geodesy: vertical CRS {(string)e.Attribute("Code")} skipped. {ex.Message}");
                }
            }

            var workingVerticalCode = (int?)element.Element("WorkingVertical")?.Attribute("Code");
            // The first loaded vertical system is used when WorkingVertical is missing or names a
            // system that was not loaded. For example, a working code of 5715 with only 5714
            // loaded makes 5714 working.
            model.verticalCrs = model.verticalCrses.FirstOrDefault(i => i.CrsCode == workingVerticalCode) ?? model.verticalCrses.FirstOrDefault();
            // This runs only when no vertical system loaded at all; the fallback is added so the
            // model still has a working vertical system.
            if (model.verticalCrs == null)
            {
                model.verticalCrs = new VerticalCrs(Geodetics.VerticalCrs.Default.CoordinateReferenceSystem);
                model.verticalCrses.Add(model.verticalCrs);
            }

            // Takes the first child of ProjectCenter, which is the element ToXElement writes.
            // Without it, the constructor's center at 0,0 in WGS 84 stays.
            var center = element.Element("ProjectCenter")?.Elements().FirstOrDefault();
            if (center != null)
            {
                model.projectCenter = new Geographic2D(center);
            }

            // Test points are not wrapped in try/catch, so a test point that its constructor
            // rejects makes the whole FromConfig call throw.
            foreach (var e in element.Elements("HorizontalCrsTestPoints").SelectMany(i => i.Elements("TestPoint")))
            {
                model.horizontalCrsTestPoints.Add(new HorizontalCrsTestPoint(e));
            }

            foreach (var e in element.Elements("VerticalCrsTestPoints").SelectMany(i => i.Elements("TestPoint")))
            {
                model.verticalCrsTestPoints.Add(new VerticalCrsTestPoint(e));
            }

            // Transformations are built last because UpdateTransformations needs the working
            // system and the complete system lists. The saved sections only supply operation
            // codes.
            model.UpdateTransformations(element.Element("Transformations"));
            model.UpdateVerticalTransformations(element.Element("VerticalTransformations"));
            return model;
        }

        /// <summary>
        /// Reads the geodesy held in an old project file: its Geodesy element, in the form that
        /// FromConfig reads.
        /// </summary>
        public static GeodesyModel FromOldConfig(string fileName)
        {
            var document = XDocument.Load(fileName);
            // The root counts by local name, so a namespaced root also matches.
            // Descendants("Geodesy") matches only elements in no namespace and takes the first in
            // document order.
            var element = document.Root?.Name.LocalName == "Geodesy"
                ? document.Root
                : document.Descendants("Geodesy").FirstOrDefault();
            if (element == null)
            {
                throw new InvalidDataException($"{fileName} holds no geodesy configuration");
            }

            return FromConfig(element);
        }

        /// <summary>
        /// Loads the default vertical systems once, so that new and loaded projects can offer
        /// them. Codes that the EPSG data set cannot resolve are traced and left out.
        /// </summary>
        public static void CheckAndAddDefaultVerticalCrses()
        {
            foreach (var code in DefaultVerticalCrsCodes)
            {
                // Codes already cached are skipped, so repeated calls retry only the codes that
                // failed before.
                if (defaultVerticalCrses.Any(i => i.CrsCode == code))
                {
                    continue;
                }

                try
                {
                    defaultVerticalCrses.Add(new VerticalCrs(code));
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"Geodesy: default vertical CRS {code} not available. {e.Message}");
                }
            }
        }

        #endregion

        #region Persistence

        public XElement ToXElement(XName name)
        {
            // The output has the shape FromConfig reads. FromConfig reads horizontal systems back
            // by Code alone, and a missing working system is written as Code 0.
            return new XElement(name,
                new XAttribute("RowVersion", RowVersion ?? string.Empty),
                new XElement("HorizontalCrs", horizontalCrses.Select(i => new XElement("Crs", new XAttribute("Code", i.CrsCode), new XAttribute("Name", i.CrsName ?? string.Empty)))),
                new XElement("Working", new XAttribute("Code", working?.CrsCode ?? 0)),
                new XElement("Transformations", transformations.Select(i => i.ToXElement("Transformation"))),
                new XElement("VerticalCrs", verticalCrses.Select(i => new XElement("Crs", new XAttribute("Code", i.CrsCode), new XAttribute("Name", i.CrsName ?? string.Empty)))),
                new XElement("WorkingVertical", new XAttribute("Code", verticalCrs?.CrsCode ?? 0)),
                new XElement("VerticalTransformations", verticalTransformations.Select(i => i.ToXElement("Transformation"))),
                new XElement("ProjectCenter", projectCenter.ToXElement(nameof(Geographic2D))),
                new XElement("HorizontalCrsTestPoints", horizontalCrsTestPoints.Select(i => i.ToXElement("TestPoint"))),
                new XElement("VerticalCrsTestPoints", verticalCrsTestPoints.Select(i => i.ToXElement("TestPoint"))));
        }

        /// <summary>
        /// Takes over every setting of another model (for example one pulled from the network),
        /// raising the same notifications as the individual changes.
        /// </summary>
        public void AssignFrom(GeodesyModel other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            // The list contents are copied and the list instances kept; the system, transformation
            // and test point objects are shared with other.
            horizontalCrses.Clear();
            horizontalCrses.AddRange(other.horizontalCrses);
            verticalCrses.Clear();
            verticalCrses.AddRange(other.verticalCrses);
            transformations.Clear();
            transformations.AddRange(other.transformations);
            verticalTransformations.Clear();
            verticalTransformations.AddRange(other.verticalTransformations);
            horizontalCrsTestPoints.Clear();
            horizontalCrsTestPoints.AddRange(other.horizontalCrsTestPoints);
            verticalCrsTestPoints.Clear();
            verticalCrsTestPoints.AddRange(other.verticalCrsTestPoints);
            working = other.working;
            verticalCrs = other.verticalCrs;
            projectCenter = other.projectCenter;
            RowVersion = other.RowVersion;

            // Transformations are taken as copied and not rebuilt. The units are updated before
            // the events, and all three events fire even when nothing changed.
            UpdateUoMMasks();
            WorkingGeodeticsChanged?.Invoke(this, new EventArgs<IProjectedCrs>(working));
            WorkingVerticalCrsChanged?.Invoke(this, new EventArgs<IVerticalCrs>(verticalCrs));
            ProjectCenterChanged?.Invoke(this, new EventArgs<Geographic2D>(projectCenter));
            NotifyChanged();
        }

        #endregion

        #region Horizontal systems

        public void AddHorizontalCrs(IHorizontalCrs crs)
        {
            if (crs == null)
            {
                throw new ArgumentNullException(nameof(crs));
            }

            // Duplicates are found by CrsCode, not by reference, so a second instance of a system
            // already present is rejected.
            if (horizontalCrses.Any(i => i.CrsCode == crs.CrsCode))
            {
                throw new InvalidOperationException($"{crs.CrsName} ({crs.CrsCode}) is already in the project");
            }

            horizontalCrses.Add(crs);
            // The rebuild adds a transformation for the new system's geographic base if that base
            // differs from the working base and has none yet.
            UpdateTransformations(null);
            NotifyChanged();
        }

        public bool IsWorkingHorizontalCrs(IHorizontalCrs crs)
        {
            // Compares codes, so a separate instance with the working system's code also counts as
            // working.
            return crs != null && working != null && crs.CrsCode == working.CrsCode;
        }

        /// <summary>
        /// WGS 84 and the working system stay; any other system may go unless a user of it
        /// vetoes the removal.
        /// </summary>
        public bool CanRemoveHorizontalCrs(IHorizontalCrs crs)
        {
            if (crs == null || IsWorkingHorizontalCrs(crs) || crs.CrsCode == Wgs84Code)
            {
                return false;
            }

            // The system itself makes the final decision; the fresh TraceData passed in is not
            // kept or returned by this method.
            return crs.CanRemove(new TraceData());
        }

        public void RemoveHorizontalCrs(IHorizontalCrs crs)
        {
            if (!CanRemoveHorizontalCrs(crs))
            {
                // crs may be null here, because CanRemoveHorizontalCrs returns false for null,
                // hence the null-conditional access.
                throw new InvalidOperationException($"{crs?.CrsName} cannot be removed");
            }

            // Remove uses the system's Equals. The rebuild then drops the transformation of any
            // base no other system uses. The removed system is notified only after that rebuild
            // and before Changed.
            horizontalCrses.Remove(crs);
            UpdateTransformations(null);
            (crs as HorizontalCrs)?.NotifyRemoved();
            NotifyChanged();
        }

        public bool CanSetWorkingHorizontalCrs(IProjectedCrs crs)
        {
            // Unlike SetWorkingHorizontalCrs, this requires the system to be in the list already,
            // and Contains uses its Equals.
            return crs != null && !IsWorkingHorizontalCrs(crs) && horizontalCrses.Contains(crs);
        }

        public void SetWorkingHorizontalCrs(IProjectedCrs item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // If the code matches the current working system, nothing changes and no events are
            // raised.
            if (IsWorkingHorizontalCrs(item))
            {
                return;
            }

            // The system is added if absent. Contains uses Equals, while the duplicate checks
            // elsewhere compare CrsCode.
            if (!horizontalCrses.Contains(item))
            {
                horizontalCrses.Add(item);
            }

            working = item;
            // Order matters: transformations are rebuilt against the new working base before the
            // units are updated and listeners are told.
            UpdateTransformations(null);
            UpdateUoMMasks();
            WorkingGeodeticsChanged?.Invoke(this, new EventArgs<IProjectedCrs>(working));
            NotifyChanged();
        }

        /// <summary>
        /// Puts a newly chosen transformation in the place of an old one and hands it to every
        /// system that used the old one.
        /// </summary>
        public void ReplaceTransform(Transformation oldTransformation, Transformation newTransformation)
        {
            if (newTransformation == null)
            {
                throw new ArgumentNullException(nameof(newTransformation));
            }

            // A null or unknown oldTransformation is not found and leads to an ArgumentException.
            var index = transformations.IndexOf(oldTransformation);
            if (index < 0)
            {
                throw new ArgumentException("The transformation to replace is not in the project");
            }

            // The replacement must join the same two codes, so the Joins lookups in
            // UpdateTransformations and ApplyWorkingTransformations keep finding it for that base.
            if (!newTransformation.Joins(oldTransformation.Source.CrsCode, oldTransformation.Target.CrsCode))
            {
                throw new ArgumentException("The new transformation does not join the same reference systems");
            }

            // The list keeps its order and length; only this slot changes.
            transformations[index] = newTransformation;
            // Only the Apply step runs, so each geographic system on that base receives the new
            // transformation without the list being rebuilt.
            ApplyWorkingTransformations();
            NotifyChanged();
        }

        #endregion

        #region Vertical systems

        public void AddVerticalCrs(IVerticalCrs crs)
        {
            if (crs == null)
            {
                throw new ArgumentNullException(nameof(crs));
            }

            if (verticalCrses.Any(i => i.CrsCode == crs.CrsCode))
            {
                throw new InvalidOperationException($"{crs.CrsName} ({crs.CrsCode}) is already in the project");
            }

            verticalCrses.Add(crs);
            // Adds a transformation from the new system to the working vertical system, or reuses
            // one already held.
            UpdateVerticalTransformations(null);
            NotifyChanged();
        }

        public bool IsWorkingVerticalCrs(IVerticalCrs crs)
        {
            return crs != null && verticalCrs != null && crs.CrsCode == verticalCrs.CrsCode;
        }

        public bool CanRemoveVerticalCrs(IVerticalCrs crs)
        {
            if (crs == null || IsWorkingVerticalCrs(crs))
            {
                return false;
            }

            // A system that is not a concrete VerticalCrs gets no veto, so it can be removed
            // whenever it is not working.
            return !(crs is VerticalCrs v) || v.CanRemove(new TraceData());
        }

        public void RemoveVerticalCrs(IVerticalCrs crs)
        {
            if (!CanRemoveVerticalCrs(crs))
            {
                throw new InvalidOperationException($"{crs?.CrsName} cannot be removed");
            }

            verticalCrses.Remove(crs);
            // The rebuild drops the removed system's transformation. The system is then notified,
            // and Changed is raised last.
            UpdateVerticalTransformations(null);
            (crs as VerticalCrs)?.NotifyRemoved();
            NotifyChanged();
        }

        public void SetWorkingVerticalCrs(IVerticalCrs item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (IsWorkingVerticalCrs(item))
            {
                return;
            }

            if (!verticalCrses.Contains(item))
            {
                verticalCrses.Add(item);
            }

            verticalCrs = item;
            // The rebuild rejoins every other vertical system to the new working system, reusing
            // any transformation that already joins that pair.
            UpdateVerticalTransformations(null);
            UpdateUoMMasks();
            WorkingVerticalCrsChanged?.Invoke(this, new EventArgs<IVerticalCrs>(verticalCrs));
            NotifyChanged();
        }

        public void ReplaceVerticalTransform(Transformation oldTransformation, Transformation newTransformation)
        {
            if (newTransformation == null)
            {
                throw new ArgumentNullException(nameof(newTransformation));
            }

            var index = verticalTransformations.IndexOf(oldTransformation);
            if (index < 0)
            {
                throw new ArgumentException("The transformation to replace is not in the project");
            }

            // The same rule as for horizontal replacements: the new transformation must join the
            // old pair's two codes.
            if (!newTransformation.Joins(oldTransformation.Source.CrsCode, oldTransformation.Target.CrsCode))
            {
                throw new ArgumentException("The new transformation does not join the same reference systems");
            }

            verticalTransformations[index] = newTransformation;
            // Only the Apply step runs, which hands the replacement to the vertical system it
            // joins.
            ApplyWorkingVerticalTransformations();
            NotifyChanged();
        }

        #endregion

        #region Project center and test points

        public void SetProjectCenter(Geographic2D center)
        {
            if (center == null)
            {
                throw new ArgumentNullException(nameof(center));
            }

            // Equals decides whether anything changed; an equal center returns early and raises no
            // events.
            if (center.Equals(projectCenter))
            {
                return;
            }

            // Stores a new Geographic2D built from the argument, not the argument itself.
            projectCenter = new Geographic2D(center);
            ProjectCenterChanged?.Invoke(this, new EventArgs<Geographic2D>(projectCenter));
            NotifyChanged();
        }

        public void UpdateHorizontalCrsTestPoints(IEnumerable<HorizontalCrsTestPoint> testPoints)
        {
            // The list is cleared first, so a null argument makes Select throw after the old
            // points are gone. The stored points are new objects built from the given ones.
            horizontalCrsTestPoints.Clear();
            horizontalCrsTestPoints.AddRange(testPoints.Select(i => new HorizontalCrsTestPoint(i)));
            NotifyChanged();
        }

        public void UpdateVerticalCrsTestPoints(IEnumerable<VerticalCrsTestPoint> testPoints)
        {
            verticalCrsTestPoints.Clear();
            verticalCrsTestPoints.AddRange(testPoints.Select(i => new VerticalCrsTestPoint(i)));
            NotifyChanged();
        }

        #endregion

        #region Units

        /// <summary>
        /// Grid lengths take the working system's unit and elevations the working vertical
        /// system's unit. When GeodesyModule.FilterUnitTypesBasedOnCRSUnit is set, only units of
        /// the same family (metric or imperial) as the working unit are offered for distances.
        /// </summary>
        public void UpdateUoMMasks()
        {
            // These are static settings on Length, so they apply process-wide and reflect
            // whichever model called this last. Each is set only when the system has a UoM;
            // otherwise the previous value stays.
            if (working?.UoM != null)
            {
                Length.Projected2DUnitOfMeasureCode = working.UoM.ToLengthUnit();
            }

            if (verticalCrs?.UoM != null)
            {
                Length.ElevationUnitOfMeasureCode = verticalCrs.UoM.ToLengthUnit();
            }

            if (GeodesyModule.FilterUnitTypesBasedOnCRSUnit && working?.UoM != null)
            {
                // Any length unit other than Metre selects Imperial.
                Length.DistanceUnitTypesToShow = working.UoM.ToLengthUnit() == LengthUnit.Metre
                    ? UnitTypes.Metric
                    : UnitTypes.Imperial;
            }
        }

        #endregion

        #region Private methods

        private void NotifyChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps one transformation between the working system's geographic base and every other
        /// geographic base in use. Transformations already held are kept; new ones are read from
        /// the saved operation codes, else the first EPSG operation found, else left undefined.
        /// </summary>
        private void UpdateTransformations(XElement saved)
        {
            if (working == null)
            {
                return;
            }

            // Transformations join geographic bases, not the projected system itself, so the
            // working system is described by its base.
            var workingBase = new CrsDescription { CrsCode = working.Geog2DCrsCode, CrsName = working.Geog2DCrsName, CrsKind = "geographic 2D" };

            // Grouping merges systems that share a base. For example, two systems on base A and
            // one on the working base give a single entry for A, named after the first system in
            // A's group.
            var bases = horizontalCrses
                .Where(i => i.Geog2DCrsCode != working.Geog2DCrsCode)
                .GroupBy(i => i.Geog2DCrsCode)
                .Select(g => new CrsDescription { CrsCode = g.Key, CrsName = g.First().Geog2DCrsName, CrsKind = "geographic 2D" })
                .ToList();

            var kept = new List<Transformation>();
            foreach (var b in bases)
            {
                // A transformation already held for this base is reused, so choices made through
                // ReplaceTransform survive later adds and removals.
                var existing = transformations.FirstOrDefault(t => t.Joins(b.CrsCode, workingBase.CrsCode));
                kept.Add(existing ?? CreateTransformation(b, workingBase, saved, false));
            }

            // Replacing the whole list drops transformations for bases that no system uses any
            // more.
            transformations.Clear();
            transformations.AddRange(kept);
            ApplyWorkingTransformations();
        }

        private void UpdateVerticalTransformations(XElement saved)
        {
            if (verticalCrs == null)
            {
                return;
            }

            var kept = new List<Transformation>();
            // Vertical systems are joined directly by their own codes, one transformation per
            // non-working system, with no grouping.
            foreach (var crs in verticalCrses.Where(i => i.CrsCode != verticalCrs.CrsCode))
            {
                var existing = verticalTransformations.FirstOrDefault(t => t.Joins(crs.CrsCode, verticalCrs.CrsCode));
                kept.Add(existing ?? CreateTransformation(crs.CrsDescription, verticalCrs.CrsDescription, saved, true));
            }

            verticalTransformations.Clear();
            verticalTransformations.AddRange(kept);
            ApplyWorkingVerticalTransformations();
        }

        private static Transformation CreateTransformation(CrsDescription from, CrsDescription to, XElement saved, bool isVertical)
        {
            // The saved entry is matched in either direction, because an EpsgTransformation
            // records the operation's direction, which may be the reverse of from to to. Only the
            // first match is used.
            var savedOperation = saved?.Elements("Transformation").FirstOrDefault(e =>
                ((int?)e.Attribute("Source") == from.CrsCode && (int?)e.Attribute("Target") == to.CrsCode) ||
                ((int?)e.Attribute("Source") == to.CrsCode && (int?)e.Attribute("Target") == from.CrsCode));

            try
            {
                CoordinateOperation operation = null;
                var operationCode = (int?)savedOperation?.Attribute("Operation");
                // A saved Operation code takes precedence over any search, which keeps the
                // operation saved for this pair.
                if (operationCode != null)
                {
                    operation = CoordinateOperation.Create(operationCode.Value);
                }
                else
                {
                    // The search runs from to to first, then to to from if nothing is found, and
                    // the first operation returned is used.
                    var found = CoordinateOperationFactory.FindTransformOperations(from.CrsCode, to.CrsCode, isVertical);
                    if (found.Count == 0)
                    {
                        found = CoordinateOperationFactory.FindTransformOperations(to.CrsCode, from.CrsCode, isVertical);
                    }

                    var first = found.FirstOrDefault();
                    if (first != null)
                    {
                        operation = CoordinateOperation.Create(first.coord_op_code);
                    }
                }

                // An operation that is found but not implemented falls through to
                // UndefinedTransformation, the same as a failed search.
                if (operation != null && operation.Implemented)
                {
                    // Source and Target follow the operation's own direction. For example, with
                    // from X and to 4326, an operation whose source is 4326 gives
                    // EpsgTransformation(4326, X), so Forward runs from 4326 to X.
                    return operation.source_crs_code == to.CrsCode
                        ? new EpsgTransformation(to, from, operation)
                        : new EpsgTransformation(from, to, operation);
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup or from creation is traced and ends in an
                // undefined transformation, so loading and rebuilding continue.
                Trace.WriteLine($"Geodesy: no transformation between {from} and {to}. {e.Message}");
            }

            return new UndefinedTransformation(from, to);
        }

        /// <summary>
        /// Hands each geographic system the transformation that joins its base to the working
        /// base (none is needed when they share it).
        /// </summary>
        private void ApplyWorkingTransformations()
        {
            if (working == null)
            {
                return;
            }

            var workingBase = new CrsDescription { CrsCode = working.Geog2DCrsCode, CrsName = working.Geog2DCrsName, CrsKind = "geographic 2D" };
            // Only concrete HorizontalCrs instances receive a working transformation; other
            // implementations are skipped.
            foreach (var crs in horizontalCrses.OfType<HorizontalCrs>())
            {
                // A system on the working base gets a NopTransformation to the working base. Any
                // other system gets the entry whose Joins matches its base and the working base; a
                // system on base A receives the A to working entry.
                var transformation = crs.Geog2DCrsCode == working.Geog2DCrsCode
                    ? new NopTransformation(new CrsDescription { CrsCode = crs.Geog2DCrsCode, CrsName = crs.Geog2DCrsName, CrsKind = "geographic 2D" }, workingBase)
                    : transformations.FirstOrDefault(t => t.Joins(crs.Geog2DCrsCode, working.Geog2DCrsCode));
                // When nothing matches, SetWorkingTransformation is not called for that system.
                if (transformation != null)
                {
                    crs.SetWorkingTransformation(transformation);
                }
            }
        }

        private void ApplyWorkingVerticalTransformations()
        {
            if (verticalCrs == null)
            {
                return;
            }

            foreach (var crs in verticalCrses.OfType<VerticalCrs>())
            {
                // The working vertical system gets a NopTransformation to itself, and every other
                // VerticalCrs gets the entry that joins its code to the working code.
                var transformation = crs.CrsCode == verticalCrs.CrsCode
                    ? new NopTransformation(crs.CrsDescription, verticalCrs.CrsDescription)
                    : verticalTransformations.FirstOrDefault(t => t.Joins(crs.CrsCode, verticalCrs.CrsCode));
                if (transformation != null)
                {
                    crs.SetWorkingTransformation(transformation);
                }
            }
        }

        #endregion
    }
}
