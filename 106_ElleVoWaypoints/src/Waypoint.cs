/*
 * Models a named point with a geographic position, an elevation, a category, an active flag, range
 * rings and 2D, 3D and symbol graphics settings. Its setters raise property-change notifications,
 * including for derived values such as the projected position and depth, so bound views refresh.
 * An instance is either created fresh or loaded from XML by the internal constructor. That
 * constructor first runs the defaults and then overwrites them, also carrying older
 * "Visual2D"/"Visual3D"/"Color" elements into the current config objects. ToXElement writes the
 * current form back. UpdateFrom copies another waypoint's values so the existing object keeps its
 * identity.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance;
using ElleVo.Maps;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.NavViewCore.Visualizations;
using ElleVo.Waypoints.Events;
using ElleVo.Waypoints.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace ElleVo.Waypoints
{
    public class Waypoint : BindableObject, IUniqueName, IUserInteraction, ITarget, IRemovable, IConfigChanged, IDisposable, IThreeDObject
    {
        /// <summary>
        /// Applied to both the symbol and the text MinimumScale of every new Graphics created by
        /// the constructor.
        /// </summary>
        static double DefaultMinimumScale = 0.1;

        private readonly IFileSyncService fileSyncService;

        /// <summary>
        /// Delegates to the Guid constructor with a freshly generated Guid.
        /// </summary>
        public Waypoint(IFileSyncService fileSyncService)
            : this(Guid.NewGuid(), fileSyncService)
        { }

        public Waypoint(Guid id, IFileSyncService fileSyncService)
        {
            this.fileSyncService = fileSyncService;

            this.Id = id;

            this.DateCreated = DateTimeOffset.UtcNow;
            this.DateModified = DateTimeOffset.UtcNow;

            // The default name is the current local time. The Name setter cuts anything longer
            // than 50 characters.
            this.Name = DateTime.Now.ToDateTimeUserString();
            this.Description = string.Empty;
            // Category is set to "Default" here; the XML loader and callers may replace it later.
            this.Category = DefaultCategory;
            this.Active = true;
            this.Rings = new RingSet();

            this.Geographic2D = Geographic2D.Default;
            this.Elevation = Length.Empty;

            // New waypoints start with the 2D graphics showing the symbol only.
            this.ObjectGraphics2D = new ObjectGraphics2D(fileSyncService, new ObjectGraphics2DConfig() { GraphicsOption2D = GraphicsOption2D.SymbolOnly });

            this.Visual3DObject = new Visual3DObject(fileSyncService);

            this.Graphics = new Graphics();
            // Graphics is created last so that the minimum scales are set on the instance the
            // waypoint actually keeps.
            this.Graphics.SymbolConfig.MinimumScale = DefaultMinimumScale;
            this.Graphics.SymbolConfig.Text.MinimumScale = DefaultMinimumScale;
        }

        // This is required to preserve the identity since the waypointService uses a Dictionary for collection
        internal void UpdateFrom(Waypoint other)
        {
            // Geographic2D and Graphics get new objects built from the other waypoint's values,
            // while Rings, ObjectGraphics2D and Visual3DObject keep their own instances and take
            // over the other's settings. Id, RowVersion, the dates, Owner and OwnerRole are not
            // copied.
            this.Name = other.Name;
            this.Description = other.Description;
            this.Category = other.Category;
            this.Active = other.Active;
            this.Geographic2D = new Geographic2D(other.Geographic2D);
            this.Elevation = other.Elevation;
            this.Rings.UpdateFrom(other.Rings);
            this.ObjectGraphics2D.UpdateConfig(other.ObjectGraphics2D.Config);
            this.Visual3DObject.UpdateConfig(other.Visual3DObject.Config);
            this.Graphics = new Graphics(other.Graphics);
        }

        /// <summary>
        /// The chained constructor runs first, so every member already has a default before the XML
        /// values overwrite it. Casting a missing "Id" attribute to Guid throws, so that attribute
        /// is required.
        /// </summary>
        internal Waypoint(XElement xElement, IFileSyncService fileSyncService)
            : this(fileSyncService)
        {
            this.Id = (Guid)xElement.Attribute("Id");
            this.RowVersion = xElement.GetElementValue("RowVersion", string.Empty);
            this.Name = xElement.GetElementValue("Name", "None");
            this.Description = xElement.GetElementValue("Description", string.Empty);
            this.Geographic2D = new Geographic2D(xElement.Element("Geographic2D"));
            this.Elevation = new Length(xElement.Element("Elevation"));
            this.Category = xElement.GetElementValue("Category", Waypoint.DefaultCategory);

            // A nullable cast yields null when the element is absent, so files without "Active"
            // load as active.
            this.Active = (bool?)xElement.Element("Active") ?? true;

            // Added v2.2
            XElement xElementRings = xElement.Element("Rings");
            // Without a "Rings" element the empty RingSet from the constructor is kept.
            if (xElementRings != null)
                this.Rings.FromXElement(xElementRings);

            // V2 settings
            this.ObjectGraphics2D.FromXElement(xElement.Element("ObjectGraphicsConfig"));
            this.Visual3DObject.FromXElement(xElement.Element("Visual3DObject"));

            // A legacy "Visual2D" element, when present, overrides the values just read from
            // "ObjectGraphicsConfig". Its file name is copied only when it is not blank, and a
            // failure while setting it is traced without stopping the load.
            XElement xElement2D = xElement.Element("Visual2D");
            if (xElement2D != null)
            {
                // Attempt to load version 1.0 settings
                var visual2dObject = new VisualObject(xElement2D);

                if (!string.IsNullOrWhiteSpace(visual2dObject.FileName))
                {
                    try
                    {
                        this.ObjectGraphics2D.Config.VisualObject.FileName = visual2dObject.FileName;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Error in converting waypoint visual settings from V1.0 " + ex.Message);
                    }
                }

                // Scale, offsets and rotation are copied even when no file name was taken over,
                // and the display option is forced back to symbol only.
                this.ObjectGraphics2D.Config.VisualObject.ScaleX = visual2dObject.ScaleFactor.Value;
                this.ObjectGraphics2D.Config.VisualObject.Offsets = new Engineering3D(visual2dObject.Offsets);
                this.ObjectGraphics2D.Config.VisualObject.Rotation = visual2dObject.Orientation.Heading;
                this.ObjectGraphics2D.Config.GraphicsOption2D = GraphicsOption2D.SymbolOnly;
            }

            // Unlike the 2D case, the legacy 3D file name is assigned without a blank check. An
            // exception from that assignment is only traced.
            XElement xElement3D = xElement.Element("Visual3D");
            if (xElement3D != null)
            {
                // Attempt to load version 1.0 settings
                var visual3dObject = new VisualObject(xElement3D);

                try
                {
                    this.Visual3DObject.Config.FileName = visual3dObject.FileName;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error in converting waypoint 3D visual settings from V1.0 " + ex.Message);
                }

                this.Visual3DObject.Config.Scale = visual3dObject.ScaleFactor.Value;
                this.Visual3DObject.Config.Rotation = new Common.Rotations.Rotation3D(visual3dObject.Orientation);
                this.Visual3DObject.Config.Offsets = new Engineering3D(visual3dObject.Offsets);
            }

            // With a "Graphics" element the full graphics config is read. Otherwise the older
            // single "Color" element, defaulting to Graphics.DefaultColor, sets the symbol
            // outline, fill and text color together. Any exception here is traced, and the
            // graphics keep whatever was set before it.
            try
            {
                XElement xGraphics = xElement.Element("Graphics");
                if (xGraphics != null)
                {
                    this.Graphics.FromElement(xGraphics);
                }
                else
                {
                    this.Graphics.SymbolConfig.Symbol.Color = xElement.GetElementValue("Color", ColorExtensions.ToColorString(Graphics.DefaultColor)).FromColorString();
                    this.Graphics.SymbolConfig.Symbol.Fill = this.Graphics.SymbolConfig.Symbol.Color;
                    this.Graphics.SymbolConfig.Text.Color = this.Graphics.SymbolConfig.Symbol.Color;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }

            // Files without date elements get the load time in UTC as both created and modified
            // dates.
            this.DateCreated = (DateTimeOffset?)xElement.Element("DateCreated") ?? DateTimeOffset.UtcNow;
            this.DateModified = (DateTimeOffset?)xElement.Element("DateModified") ?? DateTimeOffset.UtcNow;
        }


        /// <summary>
        /// Always writes the current layout with Version "2.0". The legacy Visual2D, Visual3D and
        /// Color elements are never written, so a waypoint loaded from the old form is saved in the
        /// new one. Owner and OwnerRole are not serialized.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var xElement = new XElement(name,
                new XAttribute("Version", "2.0"),
                new XAttribute("Id", this.Id),
                new XElement("RowVersion", this.RowVersion),
                new XElement("Name", this.Name),
                new XElement("Description", this.Description),
                this.Geographic2D.ToXElement("Geographic2D"),
                this.Elevation.ToXElement("Elevation"),
                new XElement("DateCreated", this.DateCreated),
                new XElement("DateModified", this.DateModified),
                new XElement("Active", this.Active),
                new XElement("Category", this.Category),
                this.ObjectGraphics2D.ToXElement("ObjectGraphicsConfig"),
                this.Visual3DObject.ToXElement("Visual3DObject"),
                this.Rings.ToXElement("Rings"),
                this.Graphics.ToXElement("Graphics")
                );
            return xElement;
        }

        public Guid Id { get; internal set; }

        private string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                // Null is stored as is. Names over 50 characters are cut to the first 50. The
                // notification is raised on every assignment, even when the value is unchanged.
                if (name != null && name.Length > 50) name = name.Substring(0, 50);
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string Description { get; set; }

        public DateTimeOffset DateCreated { get; set; }

        public DateTimeOffset DateModified { get; set; }

        private string category;
        public string Category
        {
            get => category;
            set
            {
                // Notifies only on an actual change, through NotifyOfPropertyChange rather than
                // RaisePropertyChanged.
                if (category != value)
                {
                    category = value;
                    NotifyOfPropertyChange(nameof(Category));
                }
            }
        }

        public string Owner { get; set; }
        public string OwnerRole { get; set; }

        public string RowVersion { get; set; }

        public bool IsUpdated
        {
            // An empty or null RowVersion counts as updated. Assigning either true or false clears
            // RowVersion to empty.
            get => string.IsNullOrEmpty(this.RowVersion);
            set => this.RowVersion = string.Empty;
        }

        private Geographic2D geographic2D;
        public Geographic2D Geographic2D
        {
            get => this.geographic2D;
            set
            {
                if (this.geographic2D != value)
                {
                    this.geographic2D = value;
                    // Projected2D and PositionString are computed from this value, so their
                    // bindings are notified as well.
                    RaisePropertyChanged(nameof(Geographic2D));
                    RaisePropertyChanged(nameof(Projected2D));
                    RaisePropertyChanged(nameof(PositionString));
                }
            }
        }

        public string PositionString
        {
            get
            {
                // Follows the global coordinate entry preference; any format other than Grid
                // shows geographic text.
                switch (CoordinatePreferences.DefaultCoordinateEntryFormat)
                {
                    case CoordinateEntryFormat.Grid:
                        // Projected2D is recomputed from Geographic2D on each read, so this
                        // projects the position every time the text is requested.
                        return Projected2D.ToFormattedString(", ");

                    case CoordinateEntryFormat.Geographic:
                    default:
                        return Geographic2D.ToFormattedString(" ");
                }
            }
        }

        /// <summary>
        /// Not cached: every access converts the current Geographic2D.
        /// </summary>
        public Projected2D Projected2D => Geographic2D.ToProjected2D();

        private Length elevation;
        public Length Elevation
        {
            get => this.elevation;
            set
            {
                if (value != this.elevation)
                {
                    this.elevation = value;
                    RaisePropertyChanged(nameof(Elevation));
                    // Depth and DepthString derive from the elevation, so they are announced
                    // together with it.
                    RaisePropertyChanged(nameof(Depth));
                    RaisePropertyChanged(nameof(DepthString));
                }
            }
        }

        /// <summary>
        /// Taken from the 3D model rotation. Angle.Empty is returned when there is no 3D object.
        /// </summary>
        public Angle Heading => Visual3DObject?.Config.Rotation.Heading ?? Angle.Empty;

        /// <summary>
        /// Returns a list of bounding boxes (assumes one model only)
        /// </summary>
        /// <returns></returns>
        public List<BoundingBox> GetBoundingBoxes()
        {
            // The list always holds exactly one entry, which is null whenever GetBoundingBox
            // returns null.
            var boundingboxes = new List<BoundingBox>() { this.GetBoundingBox() };
            return boundingboxes;
        }

        /// <summary>
        /// Holds the most recently computed box. It is only written by GetBoundingBox and never
        /// read back.
        /// </summary>
        private BoundingBox boundingBox;

        /// <summary>
        /// Gets a BoundingBox which represents the bounding box of the model
        /// </summary>
        /// <returns></returns>
        public BoundingBox GetBoundingBox()
        {
            // Returns null when there is no 3D object, no 3D file name, no file from GetFile, or
            // no model from the loader. Otherwise it places the model's center and original bounds
            // at the projected position and elevation.
            if (this.Visual3DObject == null) return null;
            ModelLevels modelLevel = null;
            Point3D res;
            Rect3D bounds;
            if (this.Has3DVisual == true)
            {
                string file = this.Visual3DObject.GetFile();

                if (file != null)
                {
                    modelLevel = Lib3DDataCache.LoadModel(file);
                }

                if (modelLevel == null) return null; // No 3D model here
                else
                {
                    res = modelLevel.Center;
                    bounds = modelLevel.OriginalModel.Bounds;
                    boundingBox = new BoundingBox(this.Projected2D, this.Elevation, res, bounds);
                    return boundingBox;
                }
            }
            return null;
            
        }

        /// <summary>
        /// Read from the backing field through Inverse(), the same conversion GetMetaDataDisplay
        /// uses for its depth line.
        /// </summary>
        public Length Depth => this.elevation.Inverse();
        public string DepthString => Depth.ToDisplayElevationString();

        private bool active;
        public bool Active
        {
            get => active;
            set
            {
                if (value != this.active)
                {
                    this.active = value;
                    RaisePropertyChanged(nameof(Active));
                }
            }
        }

        public RingSet Rings { get; set; }
        public ObjectGraphics2D ObjectGraphics2D { get; set; }
        public Visual3DObject Visual3DObject { get; set; }
        public Graphics Graphics { get; set; }

        /// <summary>
        /// Looks up the named color matching the symbol color on each read.
        /// </summary>
        public NamedColor NamedColor => NamedColor.GetNamedColor(this.Graphics.SymbolConfig.Symbol.Color);

        /// <summary>
        /// Shared placeholder with an empty Guid. Building it resolves IFileSyncService through IoC
        /// when the static fields are initialized, so the container must be able to supply it by
        /// then.
        /// </summary>
        public static Waypoint None = new Waypoint(Guid.Empty, IoC.Get<IFileSyncService>()) { Name = "None" };
        public static readonly string DefaultCategory = "Default";

        public event EventHandler<WaypointChangedEventArgs> Changed;

        public Geographic2D TargetGeographic2D => this.Geographic2D;
        public Length TargetElevation => this.Elevation;

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            // Both events are raised inside a delegate handed to the current application's
            // dispatcher through InvokeWithoutBlocking.
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                var eh = Changed;
                if (eh != null)
                {
                    try
                    {
                        // Exceptions from Changed handlers are swallowed so that ConfigChanged is
                        // still raised. Exceptions from ConfigChanged handlers are not caught.
                        eh(this, new WaypointChangedEventArgs(this));
                    }
                    catch
                    {
                    }
                }

                ConfigChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public event EventHandler<EventArgs> RemovalRequested;

        /// <summary>
        /// Raised on the calling thread. Handler exceptions are swallowed, so the caller cannot
        /// tell whether removal happened.
        /// </summary>
        public void RequestRemoval()
        {
            var eh = RemovalRequested;
            if (eh != null)
            {
                try
                {
                    eh(this, EventArgs.Empty);
                }
                catch
                {
                }
            }
        }

        public event EventHandler<EventArgs> Removing;

        public void NotifyAttemptingRemoval()
        {
            // Unlike RequestRemoval, exceptions from Removing handlers propagate to the caller.
            Removing?.Invoke(this, EventArgs.Empty);
        }

        public Point Point => this.Projected2D.ToPoint();
        /// <summary>
        /// X and Y come from the projected position and Z from the elevation value.
        /// </summary>
        public Point3D Point3D => new Point3D(this.Point.X, this.Point.Y, this.Elevation.ElevationValue);

        public override string ToString() => this.BaseToString();

        public string GetDisplayTitle() => Name;

        public string GetMetaDataDisplay()
        {
            // Fields are separated by carriage returns, with a tab between each label and value.
            // The depth line shows the inverted elevation.
            string msg = "Northing:\t{0}\rEasting:\t{1}\rLat:\t{2}\rLon:\t{3}\rDepth:\t{4}";
            var data = new object[5];
            data[0] = this.Projected2D.Northing.ToProjected2DString();
            data[1] = this.Projected2D.Easting.ToProjected2DString();
            data[2] = this.Geographic2D.Lat.ToString();
            data[3] = this.Geographic2D.Lon.ToString();
            data[4] = this.Elevation.Inverse().ToDisplayElevationString();

            return string.Format(msg, data);
        }

        public System.Windows.Media.Media3D.Transform3D Visual3DTransform3D(IProjectedCrs crs)
        {
            // Callers get the identity transform when no 3D file is set, so they can apply the
            // result unconditionally.
            if (!this.Has3DVisual) return System.Windows.Media.Media3D.Transform3D.Identity;
            return this.Visual3DObject.GetTransform3D(crs);
        }

        public bool Has2DVisual
        {
            get
            {
                return (this.ObjectGraphics2D.Config.HasRaster || this.ObjectGraphics2D.Config.HasVector);
            }
        }

        public bool Has3DVisual
        {
            get
            {
                // True for any 3D file name other than the empty string.
                return (this.Visual3DObject.Config.FileName != string.Empty);
            }
        }

        public bool HasSymbolVisual
        {
            get
            {
                return (this.Graphics.SymbolConfig.Symbol.Symbol != EntitySymbolType.Empty);
            }
        }

        public string BaseToString()
        {
            // Produces seven comma-separated fields with a trailing comma, for example
            // "WP1,12.345678900,45.678901200,<northing>,<easting>,<elevation>,Active,". A blank
            // name becomes an empty first field.
            var msg = "{0},{1},{2},{3},{4},{5},{6},";
            var data = new[]
            {
                string.IsNullOrWhiteSpace(Name) ? "" : Name,
                this.Geographic2D.Lat.DecimalDegrees.ToString("0.000000000"),
                this.Geographic2D.Lon.DecimalDegrees.ToString("0.000000000"),
                this.Projected2D.Northing.ToProjected2D().ToString("0.000 U"),
                this.Projected2D.Easting.ToProjected2D().ToString("0.000 U"),
                this.Elevation.ToElevation().ToString("0.000 U"),
                (this.Active == true) ? "Active" : "Inactive",
            };

            var value = string.Format(msg, data);
            return value;
        }

        public string ExpandedToString()
        {
            var baseMessage = this.BaseToString();
            // BaseToString already ends with a comma, so the result holds an empty field before
            // the category, as in "...,Active,,Default".
            var detailText = baseMessage + "," + this.Category;
            return detailText;
        }

        internal ImageSource GetRaster()
        {
            return this.ObjectGraphics2D.GetImageSource();
        }

        public void Dispose()
        {
            // Releases only the 2D and 3D graphics objects. Event subscriptions are left in place.
            this.ObjectGraphics2D.Dispose();
            this.Visual3DObject.Dispose();
        }

        /// <summary>
        /// Exposes the 2D CAD entities of the graphics through their spatial index.
        /// </summary>
        public ISpatialIndex<SpatialEntity<AutoCadEntity>> Graphics2D => this.ObjectGraphics2D.SpatialEntities.Entities;
    }
}
