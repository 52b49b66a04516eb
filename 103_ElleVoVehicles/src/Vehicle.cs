/*
 * Models a tracked vehicle in two parts: its persisted configuration and its live motion state.
 * The configuration covers name, label templates, 2D/3D graphics, scale limits, static offsets and
 * additional data keys. It round-trips through XElement, and a version 1.0 path maps legacy flat
 * elements into the newer graphics config. Live state arrives through UpdateBodyState or
 * AddCrpObservation, is published as observations on the vehicle's data source, and is pushed into
 * the guidance body and the offset locations before a coalesced StateChanged is raised on a
 * background task. The lifecycle runs Load, OnLoaded, Unload, OnUnloaded; OnLoaded starts a
 * self-rearming timer that raises Aged while the state is stale.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Framework;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.NavViewCore.Cad.Transform;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Visualizations;
using ElleVo.Vehicles.Events;
using ElleVo.Vehicles.LocalizedResources;
using ElleVo.Vehicles.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace ElleVo.Vehicles
{
    /// <summary>
    /// Equality rests on the Guid Id alone, so two instances with different names but the same Id
    /// compare equal. Construction is internal, through either the Id constructor or the XElement
    /// constructor, which chains to it.
    /// </summary>
    public abstract class Vehicle : BindableObject, IUniqueName, ILoadable, IEquatable<Vehicle>, IUserInteraction, ICoreTools, ISupportsSelect, ISupportsMetadata, IDocumentsProvider, IConfigChanged, IHaveBodyState, IMapScaleDisplay
    {
        /// <summary>
        /// Handed to both graphics objects at construction so they can resolve their outline and
        /// model files.
        /// </summary>
        private readonly IFileSyncService fileSyncService;
        private static readonly String DefaultVehicleName = "Vehicle";
        private static readonly Color DefaultColor = Colors.Yellow;
        /// <summary>
        /// Serves as both the timer's due time and the staleness threshold in OnUpdateTick; a body
        /// state older than this makes each tick raise Aged.
        /// </summary>
        private static readonly TimeSpan UpdateTickInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Created in OnLoaded, then disposed and nulled in Unload; OnUpdateTick only re-arms it
        /// while the field is non-null.
        /// </summary>
        private Timer updateTimer;

        /// <summary>
        /// Root data source on which every body-state observation is published; offsetsDataSource
        /// hangs beneath it.
        /// </summary>
        protected readonly BodyStateDataSource dataSource;
        private readonly DataSource offsetsDataSource;

        /// <summary>
        /// Replaced whole rather than edited once published: UpdateOffsetConfig and AddNewOffset
        /// build a new list and install it with Interlocked.CompareExchange, so a loop already
        /// enumerating keeps the list it started with.
        /// </summary>
        private List<OffsetLocation> offsetLocations;

        private readonly GuidanceBody guidanceObject;

        private String name;
        /// <summary>
        /// Current motion state; UpdateBodyState assigns a new one, while AddCrpObservation applies
        /// single observations to whatever instance is held.
        /// </summary>
        protected BodyStateObs rigidBodyState = new BodyStateObs();

        /// <summary>
        /// Holds 0 when no StateChanged notification is running and 1 while one is; flipped only
        /// with Interlocked in OnStateUpdated.
        /// </summary>
        private int isUpdateStateInProgress;

        /// <summary>
        /// Sets defaults before any persisted values are applied: the name "Vehicle", both label
        /// templates "{Name}", an empty RowVersion (so IsUpdated starts true), a scale range from
        /// zero to positive infinity and a 2D graphics option of Visual.
        /// </summary>
        internal Vehicle(Guid id, IFileSyncService fileSyncService)
        {
            this.Id = id;

            LabelTemplate3D = "{Name}";
            LabelTemplate2D = "{Name}";
            Name = DefaultVehicleName;
            this.fileSyncService = fileSyncService;

            RowVersion = string.Empty;

            offsetLocations = new List<OffsetLocation>();

            AdditionalData = new Dictionary<string, string>();

            guidanceObject = new GuidanceBody(this);

            dataSource = DataSourceFactory.CreateBodyStateSource(
                this,
                30);
            // The offsets node gets an id namespaced by this vehicle's Id with "Offsets", and its
            // display name is read through a lambda from the localized strings.
            offsetsDataSource = DataSourceFactory.Create(DynamicUniqueName.CreateForNamespace(
                Id,
                "Offsets",
                () => Strings.Offsets
            ));
            dataSource.AddChild(offsetsDataSource);

            MinimumScale = 0;
            MaximumScale = Double.PositiveInfinity;

            ObjectGraphics2D = new ObjectGraphics2D(fileSyncService, new ObjectGraphics2DConfig
            {
                GraphicsOption2D = GraphicsOption2D.Visual
            });
            // Config changes on either graphics object are forwarded as GraphicsUpdated; Unload
            // removes these handlers before disposing the graphics objects.
            ObjectGraphics2D.ConfigChanged += OnGraphicsUpdated;

            Visual3DObject = new Visual3DObject(fileSyncService);
            Visual3DObject.ConfigChanged += OnGraphicsUpdated;

            // The text colour is the 2D outline colour taken at this moment; later outline changes
            // do not carry over to it.
            TextGraphicsConfig = new TextGraphicConfig
            {
                Foreground = ObjectGraphics2D.Config.OutlineConfig.Color,
            };
        }

        /// <summary>
        /// Maps a version 1.0 element, whose outline and model settings sit as flat children, onto
        /// an ObjectGraphics2DConfig. Missing elements fall back to the defaults passed to
        /// GetElementValue. As a side effect, the vehicle's own MinimumScale and MaximumScale are
        /// overwritten when the legacy element carries them. The 3D model file name is written
        /// straight into Visual3DObject.Config rather than returned.
        /// </summary>
        private ObjectGraphics2DConfig CreateFromV1(XElement element)
        {
            var configuration = new ObjectGraphics2DConfig();

            var model3DFile = element.GetElementValue("Model3DFile", String.Empty);
            var outlineSource = element.GetElementValue("OutlineSource", OutlineSource.File);
            var outlineDimensions = new OutlineFromDimensions(element.Element("OutlineDimensions"));
            var outlineSourceFile = element.GetElementValue("OutlineSourceFile", String.Empty);
            var outlineXScaleFactor = element.GetElementValue("OutlineXScaleFactor", 1.0);
            var outlineYScaleFactor = element.GetElementValue("OutlineYScaleFactor", 1.0);
            var outlineTranslation = new Engineering3D(element.Element("OutlineTranslation"));
            // A code that Length rejects is replaced by the same 9001 default used when the
            // element is absent, so the later cast to LengthUoMCode always receives an accepted
            // value.
            var outlineUoMCode = element.GetElementValue("OutlineUoMCode", 9001);
            if (!Length.IsValidUoMCode(outlineUoMCode))
            {
                outlineUoMCode = 9001;
            }
            MinimumScale = (Double?)element.Element("MinimumScale") ?? MinimumScale;
            MaximumScale = (Double?)element.Element("MaximumScale") ?? MaximumScale;

            // Setting FileName may throw; a failure is only traced, so the remaining legacy
            // settings still load.
            try
            {
                if (!String.IsNullOrWhiteSpace(outlineSourceFile))
                {
                    configuration.VisualObject.FileName = outlineSourceFile;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Unable to load version 1.0 vehicle 2D Cad file: {ex.Message}");
            }

            configuration.OutlineConfig.FromXElement(element.Element("OutlineConfig"));
            // The outline takes the vehicle-wide scale limits read just above, so both agree after
            // a legacy load.
            configuration.OutlineConfig.MinimumScale = MinimumScale;
            configuration.OutlineConfig.MaximumScale = MaximumScale;
            configuration.VisualObject.ScaleX = outlineXScaleFactor;
            configuration.VisualObject.ScaleY = outlineYScaleFactor;
            configuration.VisualObject.Offsets = new Engineering3D(outlineTranslation);
            configuration.VisualObject.Unit = ((LengthUoMCode)outlineUoMCode).ToLengthUnit().FromLengthUnit();
            configuration.OutlineFromDimensions.UpdateFrom(outlineDimensions);
            // Dimension-based outlines map to Dimensions, and everything else, including a
            // missing OutlineSource, to Visual.
            if (outlineSource == OutlineSource.Dimensions)
            {
                configuration.GraphicsOption2D = GraphicsOption2D.Dimensions;
            }
            else
            {
                configuration.GraphicsOption2D = GraphicsOption2D.Visual;
            }
            // Same guard as for the 2D file: a model file that cannot be set is traced and
            // skipped.
            try
            {
                if (!String.IsNullOrWhiteSpace(model3DFile))
                {
                    Visual3DObject.Config.FileName = model3DFile;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Unable to load version 1.0 vehicle 3D Cad file: {ex.Message}");
            }
            return configuration;
        }

        /// <summary>
        /// Always writes Version 2.0, so a reload takes the non-legacy path. Only the keys of
        /// AdditionalData are written, not their values, so after a reload every key maps to an
        /// empty string. Offsets are nested under StaticOffsets, which carries its own Version 1.0
        /// attribute.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            var configXElement =
                new XElement(
                    name,
                    new XAttribute("Version", "2.0"),
                    new XAttribute("Type", GetType().Name),
                    new XAttribute("Id", Id),
                    new XAttribute("RowVersion", RowVersion),
                    new XElement("Name", Name),
                    new XElement("MMSI", MMSI),
                    new XElement("Description", Description),
                    new XElement("ShowCmgArrow", ShowCmgArrow),
                    new XElement("MinimumScale", MinimumScale),
                    new XElement("MaximumScale", MaximumScale)
                );
            configXElement.Add(ObjectGraphics2D.ToXElement("ObjectGraphics2D"));
            configXElement.Add(Visual3DObject.ToXElement("Visual3DObject"));
            configXElement.Add(new XElement("LabelTemplate3D", LabelTemplate3D));
            configXElement.Add(new XElement("LabelTemplate2D", LabelTemplate2D));
            configXElement.Add(TextGraphicsConfig.ToXElement("TextGraphicsConfig"));

            XElement offsetsElement;

            offsetsElement = new XElement("StaticOffsets",
                new XAttribute("Version", "1.0")
            );
            // Reads offsetLocations once for the loop, so a concurrent swap by UpdateOffsetConfig
            // does not disturb this enumeration.
            foreach (var offsetsLocation in offsetLocations)
            {
                offsetsElement.Add(offsetsLocation.ToXElement("Offset"));
            }
            configXElement.Add(offsetsElement);

            XElement additionalDataKeysElement;
            additionalDataKeysElement = new XElement("AdditionalDataKeys");
            foreach (String key in AdditionalData.Keys)
            {
                additionalDataKeysElement.Add(new XElement("Key", key));
            }
            configXElement.Add(additionalDataKeysElement);

            return configXElement;
        }

        /// <summary>
        /// The chained constructor runs first, so every value not found in the element keeps its
        /// default. Casting the Id attribute to Guid throws when the attribute is missing, and an
        /// absent Version attribute is treated as "1.0".
        /// </summary>
        internal Vehicle(XElement element, IFileSyncService fileSyncService)
            : this((Guid)element.Attribute("Id"), fileSyncService)
        {
            // Version 1.0 specific
            var version = (String)element.Attribute("Version") ?? "1.0";

            RowVersion = element.GetAttributeValue("RowVersion", string.Empty);
            Name = element.GetElementValue("Name", DefaultVehicleName);
            Description = element.GetElementValue("Description", String.Empty);
            // MMSI passes its own current value as the fallback, which is zero after construction.
            MMSI = element.GetElementValue("MMSI", MMSI);
            LabelTemplate3D = (String)element.Element("LabelTemplate3D") ?? "{Name}";
            LabelTemplate2D = (String)element.Element("LabelTemplate2D") ?? "{Name}";
            MinimumScale = (Double?)element.Element("MinimumScale") ?? MinimumScale;
            MaximumScale = (Double?)element.Element("MaximumScale") ?? MaximumScale;
            // A fresh config replaces the one built in the chained constructor, so the text
            // foreground is no longer the outline colour but whatever FromXElement reads.
            TextGraphicsConfig = new TextGraphicConfig();
            TextGraphicsConfig.FromXElement(element.Element("TextGraphicsConfig"));

            ObjectGraphics2D.FromXElement(element.Element("ObjectGraphics2D"));
            Visual3DObject.FromXElement(element.Element("Visual3DObject"));

            // For legacy elements, the 2D config built by CreateFromV1 replaces whatever
            // FromXElement loaded above. Any exception from the conversion is swallowed, which
            // leaves that earlier config in place.
            if (version == "1.0")
            {
                try
                {
                    var configuration = CreateFromV1(element);
                    ObjectGraphics2D.UpdateConfig(configuration);
                }
                catch
                {
                    // Continue
                }
            }

            XElement offsetsElement = element.Element("StaticOffsets");
            if (offsetsElement != null)
            {
                // Each offset is parsed on its own, so one malformed Offset element is traced and
                // skipped without losing the others.
                foreach (XElement offsetsElem in offsetsElement.Elements("Offset"))
                {
                    try
                    {
                        OffsetLocation offset = new OffsetLocation(offsetsElem);
                        offsetLocations.Add(offset);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(String.Format("Failed to load static offset: {0}", e.Message));
                    }
                }
            }

            // Keys are restored with empty values; Dictionary.Add throws on a repeated key.
            // SetAdditionalData then stores a copy of the result.
            XElement additionalDataKeysElement = element.Element("AdditionalDataKeys");
            if (additionalDataKeysElement != null)
            {
                var data = new Dictionary<String, String>();
                foreach (XElement keyElement in additionalDataKeysElement.Elements("Key"))
                {
                    data.Add(keyElement.Value, String.Empty);
                }
                SetAdditionalData(data);
            }

            // Defaults to false when the element is missing.
            ShowCmgArrow = element.GetElementValue("ShowCmgArrow", false);
        }

        /// <summary>
        /// Copies configuration, not identity, from another vehicle: Id, Owner, ActiveState and
        /// body state are untouched. Graphics configs go through UpdateConfig. Offsets are
        /// reconciled by Id through UpdateOffsetConfig, which also raises OffsetAdded,
        /// OffsetRemoved and ConfigChanged as needed.
        /// </summary>
        internal void UpdateFrom(Vehicle other)
        {
            RowVersion = other.RowVersion;
            Name = other.Name;
            Description = other.Description;
            MMSI = other.MMSI;
            LabelTemplate3D = other.LabelTemplate3D;
            LabelTemplate2D = other.LabelTemplate2D;
            // A copy, so later edits to the other vehicle's text config do not reach this one.
            TextGraphicsConfig = new TextGraphicConfig(other.TextGraphicsConfig);

            ObjectGraphics2D.UpdateConfig(other.ObjectGraphics2D.Config);
            Visual3DObject.UpdateConfig(other.Visual3DObject.Config);

            MinimumScale = other.MinimumScale;
            MaximumScale = other.MaximumScale;

            // Each of the other vehicle's offsets is turned into its configuration object, so the
            // reconciliation matches by Id rather than by object reference.
            UpdateOffsetConfig(other.OffsetLocations.Select(item => item.GetConfiguration()).ToList());
            ShowCmgArrow = other.ShowCmgArrow;
            SetAdditionalData(other.AdditionalData);
        }

        public DataSource DataSource => dataSource;

        public Guid Id { get; protected set; }

        /// <summary>
        /// Only Name raises PropertyChanged; the other auto-properties change silently, and the
        /// attribute setters announce changes through NotifyConfigChanged instead.
        /// </summary>
        public String Name
        {
            get => name;
            set
            {
                name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public Int32 MMSI { get; set; }

        public String Description { get; set; }

        public Boolean ShowCmgArrow { get; set; }

        public String Owner { get; set; }

        public String RowVersion { get; set; }
        /// <summary>
        /// True exactly when RowVersion is null or empty. The setter ignores its value: assigning
        /// either true or false clears RowVersion, after which the getter returns true.
        /// </summary>
        public Boolean IsUpdated
        {
            get => String.IsNullOrEmpty(RowVersion);
            set => RowVersion = String.Empty;
        }

        public String LabelTemplate3D { get; set; }

        public String LabelTemplate2D { get; set; }

        public TextGraphicConfig TextGraphicsConfig { get; set; }

        public ObjectGraphics2D ObjectGraphics2D { get; set; }

        public Visual3DObject Visual3DObject { get; set; }

        public ActiveState ActiveState { get; set; }

        /// <summary>
        /// RigidBodyState and BodyStateObs expose the same field, typed as IBodyState publicly and
        /// as BodyStateObs within the assembly.
        /// </summary>
        public IBodyState RigidBodyState => rigidBodyState;

        internal BodyStateObs BodyStateObs => rigidBodyState;

        public GuidanceBody GuidanceBody => guidanceObject;

        /// <summary>
        /// Key-Data values in a dictionary that are available for formatting label data
        /// </summary>
        public Dictionary<String, String> AdditionalData { get; protected set; }
        /// <summary>
        /// Tell other interested parties that the data keys have changed
        /// </summary>
        public event EventHandler<EventArgs> DataKeysChanged;
        /// <summary>
        /// Raised synchronously on the caller's thread.
        /// </summary>
        protected void NotifyDataKeysChanged()
        {
            DataKeysChanged?.Invoke(this, EventArgs.Empty);
        }

        public Double MinimumScale { get; set; }

        public Double MaximumScale { get; set; }

        public IEnumerable<OffsetLocation> OffsetLocations => offsetLocations;

        /// <summary>
        /// Attaches each offset's data source and guidance body only when no child with the same Id
        /// is present, so a repeated Load adds no duplicates, then loads the offset itself.
        /// </summary>
        public virtual void Load()
        {
            foreach (OffsetLocation offsetLocation in offsetLocations)
            {
                if (offsetsDataSource.Children.All(s => s.Id != offsetLocation.DataSource.Id))
                {
                    offsetsDataSource.AddChild(offsetLocation.DataSource);
                }

                if (guidanceObject.Children.All(s => s.Id != offsetLocation.GuidanceBody.Id))
                {
                    guidanceObject.AddChild(offsetLocation.GuidanceBody);
                }
                offsetLocation.Load();
            }
        }

        /// <summary>
        /// The timer is created without a schedule and armed once, due after UpdateTickInterval
        /// with period Constants.Never; OnUpdateTick sets the next due time at the end of each run.
        /// </summary>
        public virtual void OnLoaded()
        {
            updateTimer = new Timer(OnUpdateTick);
            updateTimer.Change(UpdateTickInterval, Constants.Never);

            foreach (OffsetLocation offsetLocation in offsetLocations)
            {
                offsetLocation.OnLoaded();
            }
        }

        /// <summary>
        /// Disposing the timer and nulling the field first stops OnUpdateTick from re-arming it.
        /// The graphics handlers are detached before Dispose, so any ConfigChanged raised from here
        /// on no longer reaches GraphicsUpdated.
        /// </summary>
        public virtual void Unload()
        {
            if (!(updateTimer is null))
            {
                updateTimer.Dispose();
                updateTimer = null;
            }
            ObjectGraphics2D.ConfigChanged -= OnGraphicsUpdated;
            Visual3DObject.ConfigChanged -= OnGraphicsUpdated;

            ObjectGraphics2D.Dispose();
            Visual3DObject.Dispose();

            foreach (OffsetLocation offsetLocation in offsetLocations)
            {
                offsetLocation.Unload();
            }
        }

        /// <summary>
        /// For each offset, asks the vehicle's data source and guidance body to remove that
        /// offset's children, then lets the offset run its own OnUnloaded.
        /// </summary>
        public virtual void OnUnloaded()
        {
            foreach (OffsetLocation offsetLocation in offsetLocations)
            {
                this.dataSource.RemoveChild(offsetLocation.DataSource);
                guidanceObject.RemoveChild(offsetLocation.GuidanceBody);
                offsetLocation.OnUnloaded();
            }
        }

        /// <summary>
        /// Static, so it affects every vehicle at once: while it is true, UpdateBodyState drops
        /// every incoming state. AddCrpObservation does not check it.
        /// </summary>
        public static Boolean IsReplayRunning { get; set; } = false;

        /// <summary>
        /// Installs the given state as the current one. With publishObservations set, each
        /// observation is published only when all its parts are valid; for example, a state with a
        /// valid Heading but an invalid Roll publishes HeadingObservation but not
        /// PitchRollObservation. Guidance, offsets and StateChanged are updated whether or not
        /// anything was published.
        /// </summary>
        public void UpdateBodyState(BodyStateObs bodyState, bool publishObservations = false)
        {
            if (IsReplayRunning)
            {
                return;
            }

            rigidBodyState = bodyState;

            if (publishObservations)
            {
                if (bodyState.Pitch.IsValid && bodyState.Roll.IsValid)
                {
                    dataSource.PublishObservation(bodyState.PitchRollObservation);
                }
                if (bodyState.Heading.IsValid)
                {
                    dataSource.PublishObservation(bodyState.HeadingObservation);
                }
                if (bodyState.Elevation.IsValid)
                {
                    dataSource.PublishObservation(bodyState.ElevationObservation);
                }
                if (bodyState.VelocityEast.IsValid && bodyState.VelocityNorth.IsValid && bodyState.VelocityUp.IsValid)
                {
                    dataSource.PublishObservation(bodyState.LinearVelocityObservation);
                }
                if (bodyState.PitchVelocity.IsValid && bodyState.RollVelocity.IsValid && bodyState.HeadingVelocity.IsValid)
                {
                    dataSource.PublishObservation(bodyState.AngularVelocityObservation);
                }
                if (bodyState.Geographic2D.IsValid)
                {
                    dataSource.PublishObservation(bodyState.Geographic2DObservation);
                }
            }

            GuidanceBody.UpdateFromBodyState(bodyState);

            // Offsets move only when the state has a valid Geographic2D position; see
            // UpdateOffsetLocations.
            UpdateOffsetLocations(bodyState);

            OnStateUpdated();
        }

        /// <summary>
        /// internal use only, parse and store CRP-style observation
        /// normal usage is via... vehicle.UpdateBodyState()
        /// </summary>
        /// <param name="observation"></param>
        internal void AddCrpObservation(Observation observation, bool useForStateUpdate = true)
        {
            // Each observation is applied to the current state through its With… method and then
            // published. Only a Geographic2D observation with useForStateUpdate set goes on to
            // refresh guidance, offsets and StateChanged; orientation, elevation and velocity
            // observations take effect there on the next position. Observation types not listed
            // fall to default and are ignored.
            switch (observation)
            {
                case PitchRollObservation pitchRoll:
                    rigidBodyState.WithPitchRollObservation(pitchRoll);
                    dataSource.PublishObservation(pitchRoll);

                    break;
                case HeadingObservation heading:
                    rigidBodyState.WithHeadingObservation(heading);
                    dataSource.PublishObservation(heading);
                    break;
                case ElevationObservation elevation:
                    rigidBodyState.WithElevationObservation(elevation);
                    dataSource.PublishObservation(elevation);
                    break;
                case LinearVelocityObservation linearVelocity:
                    rigidBodyState.WithLinearVelocityObservation(linearVelocity);
                    dataSource.PublishObservation(linearVelocity);
                    break;
                case AngularVelocityObservation angularVelocity:
                    rigidBodyState.WithAngularVelocityObservation(angularVelocity);
                    dataSource.PublishObservation(angularVelocity);
                    break;
                case VelocityHorizontalObservation horizVelocity:
                    // A horizontal velocity becomes a full linear velocity with zero vertical
                    // speed and zero vertical sigma, so consumers receive a single velocity
                    // observation type.
                    var convertedVelocity = new LinearVelocityObservation(horizVelocity.SystemTime, horizVelocity.ReferenceFrame,
                        horizVelocity.VelocityX, horizVelocity.VelocityY, Speed.Zero, horizVelocity.SigmaVelocityX, horizVelocity.SigmaVelocityY, Speed.Zero);
                    rigidBodyState.WithLinearVelocityObservation(convertedVelocity);
                    dataSource.PublishObservation(convertedVelocity);
                    break;
                case Geographic2DObservation geographic:
                    rigidBodyState.WithGeographic2DObservation(geographic);
                    dataSource.PublishObservation(geographic);
                    if (useForStateUpdate)
                    {
                        GuidanceBody.UpdateFromBodyState(RigidBodyState);
                        UpdateOffsetLocations(rigidBodyState);
                        OnStateUpdated();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns early when Geographic2D is invalid, which leaves every offset at its previous
        /// state.
        /// </summary>
        protected void UpdateOffsetLocations(BodyStateObs bs)
        {
            if (!bs.Geographic2D.IsValid)
            {
                return;
            }

            foreach (OffsetLocation offsetLocation in offsetLocations)
            {
                offsetLocation.UpdateBodyState(bs);
            }
        }

        /// <summary>
        /// Coalesces notifications. Exchange sets the flag to 1 and returns the old value, so only
        /// a caller that saw 0 starts a task. If three updates arrive while a StateChanged handler
        /// is still running, all three are dropped rather than queued. StateChanged therefore runs
        /// on a thread-pool thread, its exceptions are swallowed, and the finally block resets the
        /// flag for the next update.
        /// </summary>
        protected void OnStateUpdated()
        {
            if (Interlocked.Exchange(ref isUpdateStateInProgress, 1) == 0)
            {
                Task.Run(() =>
                {
                    try
                    {
                        NotifyStateChanged();
                    }
                    catch
                    {
                        // Continue
                    }
                    finally
                    {
                        Interlocked.Exchange(ref isUpdateStateInProgress, 0);
                    }
                });
            }
        }

        // Called from the Timer
        private void OnUpdateTick(Object state)
        {
            // Raises Aged on the timer's thread whenever the state is older than one interval. For
            // example, an Age of 3 s exceeds 1 s and yields VehicleAgedEventArgs carrying 3 s.
            // Because the timer is re-armed on every tick, Aged repeats about once a second until
            // fresh state arrives.
            try
            {
                var rigidState = RigidBodyState;
                if (rigidState != null)
                {
                    var age = rigidState.Age;
                    if (age > UpdateTickInterval)
                    {
                        NotifyVehicleAged(new VehicleAgedEventArgs(age));
                    }
                }
            }
            catch
            {
                // Continue
            }
            finally
            {
                // The null check and the swallowed exception cover a tick that races with Unload:
                // once the field is nulled or the timer disposed, no further tick is scheduled.
                if (updateTimer != null)
                {
                    try
                    {
                        updateTimer?.Change(UpdateTickInterval, Constants.Never);
                    }
                    catch
                    {

                    }
                }
            }
        }

        #region Archive

        /// <summary>
        /// Label attributes
        /// </summary>
        public static string NameAttribute => "{Name}";
        /// <summary>
        /// Tokens that Format replaces in a label template with the matching value from the vehicle
        /// or its body state.
        /// </summary>
        public static string DescriptionAttribute => "{Description}";
        public static string EastingAttribute => "{Easting}";
        public static string NorthingAttribute => "{Northing}";
        public static string DepthAttribute => "{Depth}";
        public static string ElevationAttribute => "{Elevation}";
        public static string TrueHeadingAttribute => "{TrueHeading}";
        public static string GridHeadingAttribute => "{GridHeading}";

        public static string PitchAttribute => "{Pitch}";
        public static string RollAttribute => "{Roll}";
        public static string CogAttribute => "{CourseOverGround}";
        public static string SogAttribute => "{SpeedOverGround}";

        /// <summary>
        /// Lists the twelve built-in tokens a template can use; "{Data:key}" tokens for
        /// AdditionalData are not included.
        /// </summary>
        public static IEnumerable<string> LabelTemplateOptions
        {
            get
            {
                yield return NameAttribute;
                yield return DescriptionAttribute;
                yield return EastingAttribute;
                yield return NorthingAttribute;
                yield return DepthAttribute;
                yield return ElevationAttribute;
                yield return TrueHeadingAttribute;
                yield return GridHeadingAttribute;
                yield return PitchAttribute;
                yield return RollAttribute;
                yield return CogAttribute;
                yield return SogAttribute;
            }
        }

        public string VehicleLabel3D()
        {
            return Format(LabelTemplate3D);
        }

        /// <summary>
        /// Falls back to Name when the formatted label is empty, for example with a template of
        /// "{Description}" on a vehicle that has no description.
        /// </summary>
        public string VehicleLabel2D()
        {
            var res = Format(LabelTemplate2D);
            return string.IsNullOrEmpty(res) ? Name : res;
        }

        /// <summary>
        /// Replaces each built-in token in turn; a null template throws on the first Replace. When
        /// a replacement value is null, because the property is null or the ?. chain on
        /// RigidBodyState yields null, String.Replace removes the token. Data tokens come
        /// afterwards: with AdditionalData["Line"] = "L12" and Name "Survey1", the template "{Name}
        /// {Data:Line}" becomes "Survey1 L12". A {Data:…} token whose key is absent stays in the
        /// text.
        /// </summary>
        private string Format(string labelTemplate)
        {
            var label = labelTemplate;
            label = label.Replace(NameAttribute, Name);
            label = label.Replace(DescriptionAttribute, Description);
            label = label.Replace(EastingAttribute, RigidBodyState?.Projected2D.Easting.ToProjected2DString());
            label = label.Replace(NorthingAttribute, RigidBodyState?.Projected2D.Northing.ToProjected2DString());
            label = label.Replace(DepthAttribute, RigidBodyState?.Elevation.Inverse().ToElevationString());
            label = label.Replace(ElevationAttribute, RigidBodyState?.Elevation.ToElevationString());
            label = label.Replace(TrueHeadingAttribute, RigidBodyState?.Heading.ToDisplayAngleString());
            label = label.Replace(GridHeadingAttribute, RigidBodyState?.GridHeading.ToDisplayAngleString());
            label = label.Replace(PitchAttribute, RigidBodyState?.Pitch.ToDisplayAngleString());
            label = label.Replace(RollAttribute, RigidBodyState?.Roll.ToDisplayAngleString());
            label = label.Replace(SogAttribute, RigidBodyState?.SOG.ToSpeedDisplayString());
            label = label.Replace(CogAttribute, RigidBodyState?.COG.ToDisplayAngleString());

            if (label.Contains("{Data:"))
            {
                // Iterates an array copy of the keys rather than the live key collection of the
                // dictionary.
                foreach (var attr in AdditionalData.Keys.ToArray())
                {
                    var token = "{Data:" + attr + "}";


                    if (label.Contains(token) && AdditionalData.TryGetValue(attr, out string value))
                    {
                        label = label.Replace(token, value);
                    }
                }
            }

            return label;
        }

        /// <summary>
        /// Returns a snapshot; TextGraphicConfig is copied, so editing the returned attributes does
        /// not change the vehicle.
        /// </summary>
        public VehicleAttributes GetAttributes()
        {
            return new VehicleAttributes()
            {
                Name = this.Name,
                Description = this.Description,
                MMSI = this.MMSI,
                ShowCmgArrow = this.ShowCmgArrow,
                LabelTemplate3D = this.LabelTemplate3D,
                LabelTemplate2D = this.LabelTemplate2D,
                TextGraphicConfig = new TextGraphicConfig(this.TextGraphicsConfig),
            };
        }
        /// <summary>
        /// Applies both the label and the non-label attributes, copying the text config, then
        /// raises ConfigChanged once. SetNonLabelAttributes and SetLabelAttributes below each apply
        /// one of the two halves.
        /// </summary>
        public void SetAttributes(VehicleAttributes attributes)
        {
            this.Name = attributes.Name;
            this.Description = attributes.Description;
            this.MMSI = attributes.MMSI;
            this.ShowCmgArrow = attributes.ShowCmgArrow;
            this.LabelTemplate3D = attributes.LabelTemplate3D;
            this.LabelTemplate2D = attributes.LabelTemplate2D;
            this.TextGraphicsConfig = new TextGraphicConfig(attributes.TextGraphicConfig);

            NotifyConfigChanged();
        }
        public void SetNonLabelAttributes(VehicleAttributes attributes)
        {
            this.Name = attributes.Name;
            this.Description = attributes.Description;
            this.MMSI = attributes.MMSI;
            this.ShowCmgArrow = attributes.ShowCmgArrow;

            NotifyConfigChanged();
        }
        public void SetLabelAttributes(VehicleAttributes attributes)
        {
            this.LabelTemplate3D = attributes.LabelTemplate3D;
            this.LabelTemplate2D = attributes.LabelTemplate2D;
            this.TextGraphicsConfig = new TextGraphicConfig(attributes.TextGraphicConfig);

            NotifyConfigChanged();
        }

        #endregion

        /// <summary>
        /// The arrow shares the 2D outline colour and thickness; when ShowCmgArrow is false, its
        /// thickness is 0.
        /// </summary>
        public LineConfig GetArrowConfig()
        {
            return new LineConfig(ObjectGraphics2D.Config.OutlineConfig.Color)
            {
                Thickness = this.ShowCmgArrow ? this.ObjectGraphics2D.Config.OutlineConfig.Thickness : 0,
            };
        }

        /// <summary>
        /// Null input is ignored and keeps the current data; otherwise a copy is stored, so later
        /// edits to the caller's dictionary are not seen here. DataKeysChanged is not raised by
        /// this method.
        /// </summary>
        public void SetAdditionalData(Dictionary<string, string> newData)
        {
            if (newData != null)
            {
                AdditionalData = new Dictionary<string, string>(newData);
            }
        }

        public String GetDisplayTitle()
        {
            return Name;
        }

        /// <summary>
        /// A tab separates the label from the value, as in "Name:" followed by a tab and "Survey1".
        /// </summary>
        public String GetMetaDataDisplay()
        {
            return $"Name:\t{Name}";
        }

        /// <summary>
        /// Reconciles the offsets with a complete list of configs matched by Id. With existing
        /// offsets A and B and configs for B and C, A is removed, B is reconfigured in place and C
        /// is created. The new list is built from a snapshot and installed only if offsetLocations
        /// still holds that snapshot; otherwise the loop rebuilds it from the newer list.
        /// </summary>
        public void UpdateOffsetConfig(IList<OffsetLocationDTO> newOffsetConfigs)
        {
            List<OffsetLocation> oldValue, newValue, addedOffsets, removedOffsets;
            do
            {
                oldValue = offsetLocations;
                newValue = new List<OffsetLocation>(oldValue);

                bool matchingOffset(OffsetLocation ol, OffsetLocationDTO config) => ol.Id == config.Id;

                var pairs = newValue.FullOuterJoin(newOffsetConfigs, matchingOffset).ToList();

                // Reset on every attempt, so only the attempt that wins the swap determines what
                // is attached and announced.
                addedOffsets = new List<OffsetLocation>();
                removedOffsets = new List<OffsetLocation>();

                foreach (var item in pairs)
                {
                    if (item.Item1 == null)
                    {
                        // Offset added
                        var config = item.Item2;
                        OffsetLocation offsetLocation = new OffsetLocation(config.Id);
                        offsetLocation.SetConfiguration(config);
                        newValue.Add(offsetLocation);
                        addedOffsets.Add(offsetLocation);
                    }
                    else if (item.Item2 == null)
                    {
                        // Offset Removed
                        newValue.Remove(item.Item1);
                        removedOffsets.Add(item.Item1);
                    }
                    else
                    {
                        // Offset Changed
                        item.Item1.SetConfiguration(item.Item2);
                    }
                }
            } while (Interlocked.CompareExchange(ref offsetLocations, newValue, oldValue) != oldValue);
            // These updates are moved outside the while loop
            foreach (var added in addedOffsets)
            {
                // Attaching and announcing happen after the swap, so they run once per added or
                // removed offset even when the loop retried.
                offsetsDataSource.AddChild(added.DataSource);
                guidanceObject.AddChild(added.GuidanceBody);
                NotifyOffsetAdded(added);
            }
            foreach (var removed in removedOffsets)
            {
                offsetsDataSource.RemoveChild(removed.DataSource);
                guidanceObject.RemoveChild(removed.GuidanceBody);
                NotifyOffsetRemoved(removed);
            }
            // Raised even when nothing was added or removed, since a matched offset may have been
            // reconfigured.
            NotifyConfigChanged();
        }

        /// <summary>
        /// Adds a new offset to the local list and notifies the change.
        /// </summary>
        /// <param name="newOffsetConfig"></param>
        public OffsetLocation AddNewOffset(OffsetLocationDTO newOffsetConfig, bool notifyRemoteChange = false)
        {
            // Adds an offset without removing or overriding existing ones.
            List<OffsetLocation> oldValue, newValue;
            OffsetLocation newLocation;

            // Appends without checking Ids, so a config whose Id already exists produces a second
            // offset with that Id. A new OffsetLocation is built on each attempt, and only the one
            // from the successful swap is attached and returned.
            do
            {
                oldValue = offsetLocations;

                newValue = new List<OffsetLocation>(oldValue);

                newLocation = new OffsetLocation(newOffsetConfig.Id);
                newLocation.SetConfiguration(newOffsetConfig);
                newValue.Add(newLocation);
            } while (Interlocked.CompareExchange(ref offsetLocations, newValue, oldValue) != oldValue);
            // The new offset's data source is attached under offsetsDataSource, as in
            // UpdateOffsetConfig and Load.
            offsetsDataSource.AddChild(newLocation.DataSource);
            guidanceObject.AddChild(newLocation.GuidanceBody);

            NotifyOffsetAdded(newLocation);

            // Notify the change
            if (notifyRemoteChange)
            {
                // Clears RowVersion through the IsUpdated setter.
                this.IsUpdated = true;
            }
            NotifyConfigChanged();

            return newLocation;
        }

        /// <summary>
        /// Reads the current list once; offsets that a concurrent swap installs after that read
        /// keep their history.
        /// </summary>
        public void ClearAllOffsetHistories()
        {
            foreach (var item in offsetLocations)
            {
                item.ClearHistory();
            }
        }

        /// <summary>
        /// A null argument returns false; otherwise only the Ids are compared.
        /// </summary>
        public bool Equals(Vehicle other)
        {
            return !(other is null) && Id.Equals(other.Id);
        }

        /// <summary>
        /// public event the fires when the config changes
        /// </summary>
        public event EventHandler<EventArgs> ConfigChanged;
        /// <summary>
        /// method to be called when vehicle-specific Config has changed
        /// </summary>
        public void NotifyConfigChanged()
        {
            // Hands the raise to the WPF application's dispatcher through InvokeWithoutBlocking,
            // so Application.Current must be non-null. The handler list is read inside the queued
            // action, and handler exceptions are swallowed.
            _ = Application.Current.Dispatcher.InvokeWithoutBlocking(
                () =>
                {
                    var tmp = ConfigChanged;

                    if (tmp != null)
                    {
                        try { tmp(this, EventArgs.Empty); }
                        catch { /* continue */ }
                    }
                }
            );
        }

        public event EventHandler<EventArgs<OffsetLocation>> OffsetAdded;
        protected void NotifyOffsetAdded(OffsetLocation offset)
        {
            // Same dispatcher pattern as NotifyConfigChanged; the offset is captured, so handlers
            // receive the very instance that was added.
            _ = Application.Current.Dispatcher.InvokeWithoutBlocking(
                () =>
                {
                    var tmp = OffsetAdded;
                    if (tmp != null)
                    {
                        try { tmp(this, new EventArgs<OffsetLocation>(offset)); }
                        catch { /* continue */ }
                    }
                }
            );
        }

        public event EventHandler<EventArgs<OffsetLocation>> OffsetRemoved;
        protected void NotifyOffsetRemoved(OffsetLocation offset)
        {
            // Same dispatcher pattern, carrying the removed instance.
            _ = Application.Current.Dispatcher.InvokeWithoutBlocking(
                () =>
                {
                    var tmp = OffsetRemoved;
                    if (tmp != null)
                    {
                        try { tmp(this, new EventArgs<OffsetLocation>(offset)); }
                        catch { /* continue */ }
                    }
                }
            );
        }

        public event EventHandler<EventArgs> StateChanged;
        /// <summary>
        /// Called from the background task in OnStateUpdated, so StateChanged handlers run on a
        /// thread-pool thread.
        /// </summary>
        private void NotifyStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<VehicleAgedEventArgs> Aged;
        /// <summary>
        /// Invoked from OnUpdateTick on the timer's thread, where exceptions from handlers are
        /// swallowed.
        /// </summary>
        protected void NotifyVehicleAged(VehicleAgedEventArgs e)
        {
            Aged?.Invoke(this, e);
        }

        private static Geometry defaultGeometry;
        /// <summary>
        /// Built on first access and cached in the static field for every later access.
        /// </summary>
        private static Geometry DefaultGeometry
        {
            get
            {
                if (defaultGeometry is null)
                {
                    defaultGeometry = CreateDefaultGeometry();
                }
                return defaultGeometry;
            }
        }

        /// <summary>
        /// Builds a circle of radius 5 centred on the origin as two half-circle arcs, from (-5, 0)
        /// to (5, 0) and back. The figure is begun as neither filled nor closed. Freeze makes it
        /// immutable, so the one cached instance can be used from any thread.
        /// </summary>
        private static Geometry CreateDefaultGeometry()
        {
            var geometry = new StreamGeometry();
            using (var geometryContext = geometry.Open())
            {
                const double a = 5;
                var startPoint = new Point(-a, 0);
                var endPoint = new Point(a, 0);
                geometryContext.BeginFigure(startPoint, false, false);
                geometryContext.ArcTo(endPoint, new Size(a, a), 0, true, SweepDirection.Clockwise, true, false);
                geometryContext.ArcTo(startPoint, new Size(a, a), 0, false, SweepDirection.Clockwise, true, false);
                geometryContext.Close();
            }
            geometry.Freeze();
            return geometry;
        }

        private static Engineering3D defaultOutlineTranslation;
        /// <summary>
        /// Lazily created translation whose three components are all Length.EmptyDistance.
        /// </summary>
        private static Engineering3D DefaultOutlineTranslation
        {
            get
            {
                if (defaultOutlineTranslation is null)
                {
                    defaultOutlineTranslation = new Engineering3D(Length.EmptyDistance, Length.EmptyDistance, Length.EmptyDistance);
                }
                return defaultOutlineTranslation;
            }
        }

        /// <summary>
        /// Builds a fresh dictionary on every read. Depth is the inverted elevation, and Heading
        /// uses ToString rather than the display-angle formatting used for labels.
        /// </summary>
        public Dictionary<String, String> Metadata
        {
            get
            {
                var bs = RigidBodyState;
                return new Dictionary<string, string>()
                {
                    {  "Name", Name },
                    {  "Easting", bs.Projected2D.Easting.ToProjected2DString() },
                    {  "Northing", bs.Projected2D.Northing.ToProjected2DString() },
                    {  "Heading", bs.Heading.ToString() },
                    {  "Depth", bs.Elevation.Inverse().ToDisplayElevationString() },
                };
            }
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public Rect3D? Bounds => default(Rect3D?);

        private void OnGraphicsUpdated(object sender, EventArgs e)
        {
            NotifyGraphicsUpdated();
        }

        public event EventHandler<EventArgs> GraphicsUpdated;
        /// <summary>
        /// Raised synchronously, on whatever thread the graphics object raised ConfigChanged, with
        /// this vehicle as the sender.
        /// </summary>
        private void NotifyGraphicsUpdated()
        {
            GraphicsUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
