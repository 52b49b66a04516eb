/*
 * Models one crane sheave and the text tree that shows a crane, its boom, sheaves and hooks.
 * Create builds a sheave with constructor defaults and then loads its user settings from XML.
 * UpdatePosition then stores each live sample, publishes the valid parts to the sheave's child
 * data sources, moves its guidance point and passes the values on to its hook. For display,
 * CraneText listens for the crane's StateChanged and pushes fresh values down through
 * CraneBoomText, CraneSheavesText, CraneSheaveText and CraneHookText. CraneBoomText also rebuilds
 * the per-sheave children when the boom's sheave set changes, and each OnCleanup removes the
 * handler its constructor added.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Guidance.Models;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;
using ElleVo.Geodetics;

namespace ElleVo.Cranes.Models
{
    /// <summary>
    /// Represents a crane sheave within the crane.
    /// </summary>
    internal class CraneSheave : IUniqueName
    {
        /// <summary>
        /// Name given by the constructor, and also used by FromXElement when the XML has no "Name"
        /// element.
        /// </summary>
        static string DefaultCraneSheaveName = "Crane Sheave";

        private CraneHook craneHook;
        private Geographic2D geographic2D;
        private DataSource dataSource;
        private DataSource<Geographic2DObservation> geographic2DDataSource;
        private DataSource<ElevationObservation> elevationDataSource;
        private DataSource<DistanceObservation> radiusDataSource;
        private DataSource<LeverArmObservation> leverArmDataSource;
        private GuidancePoint sheaveGuidance;

        public static CraneSheave Create(XElement element)
        {
            // The explicit Guid conversion of XAttribute throws if the element has no "Id"
            // attribute. The id is fixed at construction, so FromXElement only fills the user
            // settings and all live values keep their constructor defaults.
            var sheave = new CraneSheave((Guid)element.Attribute("Id"));
            sheave.FromXElement(element);
            return sheave;
        }

        /// <summary>
        /// Initializes a new CraneSheave instance.
        /// </summary>
        public CraneSheave(Guid id)
        {
            Id = id;
            Name = DefaultCraneSheaveName;
            Description = string.Empty;
            SheaveRefPointOffsets = new Engineering3D();
            // A zero distance leaves incoming elevations unchanged in UpdatePosition until a
            // distance is configured.
            DistanceToSheave = Length.FromDistance(0);
            // Assigning through the property also creates the first LazyProjected2D, so
            // Projected2D is never read from a null Lazy.
            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            Radius = Length.Invalid;

            // Builds the data source tree: this sheave's root, then children for position,
            // elevation, radius and lever arm, and finally the hook's own data source.
            // UpdatePosition publishes into the four fields kept here.
            dataSource = DataSourceFactory.Create(this);
            
            // The lambda hands over the working geodesy rather than a value read now. The display
            // text classes below use WGS84 instead.
            geographic2DDataSource = Geographic2DDataSource.Create(Id, nameof(Geographic2D),
                () => Geodesy.Instance.Working);
            dataSource.AddChild(geographic2DDataSource);
            elevationDataSource = dataSource.AddChild<ElevationObservation>(nameof(Elevation), "Elevation");
            radiusDataSource = dataSource.AddChild<DistanceObservation>(nameof(Radius), "Radius");
            // Keyed "LeverArm" but shown as "CRP Offset"; it receives data.CrpOffset, which the
            // sheave itself never stores.
            leverArmDataSource = dataSource.AddChild<LeverArmObservation>("LeverArm", "CRP Offset");

            // The hook's id is built from this sheave's id, and its data source is added under
            // this sheave's root.
            craneHook = new(GuidUtility.Create(id, "CraneHook"));
            dataSource.AddChild(craneHook.DataSource);

            // The guidance tree mirrors the data source tree, with this sheave as a body that
            // holds the hook's guidance point as a child.
            sheaveGuidance = new GuidanceBody(this);
            sheaveGuidance.AddChild(craneHook.GuidancePoint);
        }

        /// <summary>
        /// Assigns the user settable attributes between this and another sheave data object.
        /// </summary>
        public CraneSheave AssignFrom(CraneSheave other)
        {
            // Copies only the user settings: name, description, reference point offsets and
            // distance to sheave. Id, position, elevation and radius stay as they are. The offsets
            // are rebuilt as a new Engineering3D so this sheave does not share the other one's
            // instance. Returns this so calls can be chained.
            Name = other.Name;
            Description = other.Description;
            SheaveRefPointOffsets = new Engineering3D(other.SheaveRefPointOffsets);
            DistanceToSheave = other.DistanceToSheave;
            return this;
        }

        #region ISerializable

        /// <summary>
        /// Creates an XElement object that describes this CraneSheave object.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            // Writes only the user settings plus Version and Id. The element names match the ones
            // FromXElement reads, so a round trip restores the same settings. Live position,
            // elevation and radius are not saved.
            return
                new XElement(name,
                    new XAttribute("Version", "1.0"),
                    new XAttribute("Id", Id),
                    new XElement("Name", Name),
                    new XElement("Description", Description),
                    SheaveRefPointOffsets.ToXElement("SheaveRefPointOffsets"),
                    DistanceToSheave.ToXElement("DistanceToSheave"));
        }

        /// <summary>
        /// Assigns this from the supplied XElement object.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            // Id and Version are not read here; Create takes the Id from the attribute. Missing
            // Name and Description fall back to the default name and an empty string.
            Name = element.GetElementValue("Name", DefaultCraneSheaveName);
            Description = element.GetElementValue("Description", string.Empty);
            SheaveRefPointOffsets = new(element.Element("SheaveRefPointOffsets"));
            DistanceToSheave = new(element.Element("DistanceToSheave"));
        }

        #endregion
        #region IUniqueName

        public Guid Id { get; protected set; }
        public string Name { get; set; }
        public string Description { get; set; }

        #endregion

        /// <summary>
        /// Attached crane hook object of this crane sheave.
        /// </summary>
        public CraneHook CraneHook => craneHook;

        /// <summary>
        /// Every assignment replaces the Lazy, so the projection is worked out at most once per
        /// assigned position and only when Projected2D is read. A projection from an earlier
        /// position cannot be returned after the position changes.
        /// </summary>
        public Geographic2D Geographic2D {
            get => geographic2D;
            protected set {
                geographic2D = value;
                LazyProjected2D = new Lazy<Projected2D>(() => Geographic2D.ToProjected2D());
            }
        }

        Lazy<Projected2D> LazyProjected2D { get; set; }
        public Projected2D Projected2D => LazyProjected2D.Value;


        /// <summary>
        /// Holds the sheave height, which UpdatePosition derives by subtracting DistanceToSheave
        /// from the incoming elevation.
        /// </summary>
        public Length Elevation { get; set; }

        /// <summary>
        /// Besides the constructor, only UpdatePosition assigns this, taking data.Radius unchanged.
        /// </summary>
        public Length Radius { get; protected set; }

        public Engineering3D SheaveRefPointOffsets { get; set; }

        /// <summary>
        /// Subtracted from each incoming elevation. For example, data.Elevation 40 m with
        /// DistanceToSheave 2.5 m stores an Elevation of 37.5 m.
        /// </summary>
        public Length DistanceToSheave { get; set; }

        public DataSource DataSource => dataSource;

        public GuidancePoint Guidance => sheaveGuidance;

        /// <summary>
        /// Updates the position, elevation and radius of the crane sheave and its hook.
        /// </summary>
        public bool UpdatePosition(TimeSpan systemTime,
            CraneSheaveData data)
        {
            // The fields are updated first, so the publishes, the guidance point and the hook data
            // below all see the same new values.
            Geographic2D = data.Geographic2D;
            Elevation = data.Elevation - DistanceToSheave;
            Radius = data.Radius;

            // Each observation is published only when its value is valid, and every one is stamped
            // with the same systemTime. An invalid part is simply skipped for this cycle.
            if (Geographic2D.IsValid)
                geographic2DDataSource.Publish(new Geographic2DObservation(systemTime, Geographic2D));
            if (Elevation.IsValid)
                elevationDataSource.Publish(new ElevationObservation(systemTime, Elevation));
            if (Radius.IsValid)
                radiusDataSource.Publish(new DistanceObservation(systemTime, Radius));
            if (data.CrpOffset.IsValid)
                leverArmDataSource.Publish(new LeverArmObservation(systemTime, data.CrpOffset));

            // The guidance point gets the position and elevation even when they are invalid.
            // NotifyUpdated is called only after both have been set.
            Guidance.Geographic2D = Geographic2D;
            Guidance.Elevation = Elevation;
            Guidance.NotifyUpdated();

            // Overwrites the caller's hook data with the sheave's position, reduced elevation and
            // radius before the hook updates, so the hook starts from the sheave's values. With
            // null hook data the hook is not updated this cycle.
            if (data.CraneHookData != null)
            {
                data.CraneHookData.Geographic2D = Geographic2D;
                data.CraneHookData.Elevation = Elevation;
                data.CraneHookData.Radius = Radius;
                CraneHook.UpdatePosition(systemTime, data.CraneHookData);
            }

            // Every path returns true.
            return true;
        }
    }

    /// <summary>
    /// Top of the text tree for one crane. It shows attributes, rotation point coordinate,
    /// elevation, heading, pitch, roll, slew and boom angles, and nests the boom text below these.
    /// </summary>
    internal class CraneText : TextItem
    {
        private readonly Crane crane;
        private readonly AttributesText attributesText;
        private readonly Coordinate2DText coordinateText;
        private readonly ElevationText elevationText;
        private readonly AzimuthText headingText;
        private readonly TextItem<Angle> pitchText;
        private readonly TextItem<Angle> rollText;
        private readonly TextItem<Angle> slewAngleText;
        private readonly TextItem<Angle> boomAngleText;
        private readonly CraneBoomText boomText;

        public CraneText(Crane crane) : base(crane)
        {
            // The crane is kept here because OnCraneStateChanged reads it and OnCleanup needs it
            // to detach the handler.
            IsTemplateable = true;
            this.crane = crane;

            attributesText = new AttributesText(
                UniqueName.CreateForNamespace(Id, "Attributes"),
                crane);

            coordinateText = new Coordinate2DText(
                UniqueName.CreateForNamespace(Id, "Coordinate", "Coordinate"),
                () => Geodesy.Instance.WGS84);

            elevationText = new ElevationText(
                UniqueName.CreateForNamespace(Id, "Elevation", "Elevation"), true);

            headingText = new AzimuthText(
                UniqueName.CreateForNamespace(Id, "Heading", "Heading"));

            pitchText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "Pitch", "Pitch"), o => o.ToDisplayAngleString());

            rollText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "Roll", "Roll"), o => o.ToDisplayAngleString());

            slewAngleText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "SlewAngle", "Slew Angle"), o => o.ToDisplayAngleString());

            boomAngleText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "BoomAngle", "Boom Angle"), o => o.ToDisplayAngleString());

            boomText = new CraneBoomText(crane.CraneBoom);

            AddItem(attributesText);
            AddItem(coordinateText);
            AddItem(elevationText);
            AddItem(headingText);
            AddItem(pitchText);
            AddItem(rollText);
            AddItem(slewAngleText);
            AddItem(boomAngleText);
            AddItem(boomText);

            // OnCleanup removes this handler; without that, the crane would keep calling into a
            // text tree that has been discarded.
            crane.StateChanged += OnCraneStateChanged;
        }

        private void OnCraneStateChanged(object? sender, EventArgs e)
        {
            // The system time is read once, so every field refreshed by this event carries the
            // same timestamp.
            var systemTime = TimeController.SystemNow;
            boomText.UpdateData(systemTime);

            // The coordinate comes from the crane's rotation point, and its projected form is
            // passed alongside it.
            Geographic2D rotationPointPosition = crane.RotationPointPosition.Geographic2D;
            coordinateText.UpdateData(systemTime, rotationPointPosition,
                crane.RotationPointPosition.Projected2D);
            elevationText.UpdateData(systemTime, crane.Elevation);
            // Heading is passed together with grid heading; the last argument is null.
            headingText.UpdateDataEx(systemTime, crane.Heading, crane.GridHeading, null);
            pitchText.UpdateData(systemTime, crane.Pitch);
            rollText.UpdateData(systemTime, crane.Roll);
            slewAngleText.UpdateData(systemTime, crane.SlewAngle);
            boomAngleText.UpdateData(systemTime, crane.BoomAngle);
            boomText.UpdateData(systemTime);
        }

        protected override void OnCleanup()
        {
            // The handler is detached before the base cleanup runs.
            crane.StateChanged -= OnCraneStateChanged;
            base.OnCleanup();
        }
    }

    /// <summary>
    /// Text for the crane boom: position, elevation, heading, pitch and roll, followed by a nested
    /// list of sheave texts.
    /// </summary>
    internal class CraneBoomText : TextItem
    {
        private readonly CraneBoom craneBoom;
        private readonly Coordinate2DText coordinateText;
        private readonly ElevationText elevationText;
        private readonly AzimuthText headingText;
        private readonly TextItem<Angle> pitchText;
        private readonly TextItem<Angle> rollText;
        private readonly CraneSheavesText craneSheavesText;

        public CraneBoomText(CraneBoom craneBoom) :
            base(craneBoom)
        {
            this.craneBoom = craneBoom;
            IsTemplateable = true;
            
            coordinateText = new Coordinate2DText(
                UniqueName.CreateForNamespace(Id, "Coordinate", "Coordinate"),
                () => Geodesy.Instance.WGS84);

            elevationText = new ElevationText(
                UniqueName.CreateForNamespace(Id, "Elevation", "Elevation"), true);

            headingText = new AzimuthText(
                UniqueName.CreateForNamespace(Id, "Heading", "Heading"));

            pitchText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "Pitch", "Pitch"), o => o.ToDisplayAngleString());

            rollText = new TextItem<Angle>(
                UniqueName.CreateForNamespace(Id, "Roll", "Roll"), o => o.ToDisplayAngleString());

            AddItem(coordinateText);
            AddItem(elevationText);
            AddItem(headingText);
            AddItem(pitchText);
            AddItem(rollText);

            craneSheavesText = new CraneSheavesText(
                UniqueName.CreateForNamespace(Id, "Sheaves", "Sheaves"), craneBoom);
            AddItem(craneSheavesText);

            // Fires when sheaves are added to or removed from the boom; OnCleanup detaches it.
            craneBoom.SheavesChanged += OnSheavesChanged;
        }

        private void OnSheavesChanged(object? sender, EventArgs e)
        {
            // The rebuild is handed to Dispatcher.InvokeWithoutBlocking instead of calling
            // RefreshSheaves directly inside the handler.
            Dispatcher.InvokeWithoutBlocking(() => { craneSheavesText.RefreshSheaves(); });
        }

        /// <summary>
        /// Called by CraneText; refreshes the boom fields first and then forwards the same time to
        /// every sheave text.
        /// </summary>
        public void UpdateData(TimeSpan systemTime)
        {
            Geographic2D position = craneBoom.Geographic2D;
            coordinateText.UpdateData(systemTime, position, craneBoom.Projected2D);
            elevationText.UpdateData(systemTime, craneBoom.Elevation);
            headingText.UpdateDataEx(systemTime, craneBoom.Heading, craneBoom.GridHeading, null);
            pitchText.UpdateData(systemTime, craneBoom.Pitch);
            rollText.UpdateData(systemTime, craneBoom.Roll);
            craneSheavesText.UpdateData(systemTime);
        }

        protected override void OnCleanup()
        {
            craneBoom.SheavesChanged -= OnSheavesChanged;
            base.OnCleanup();
        }
    }

    /// <summary>
    /// Keeps one CraneSheaveText per sheave on the boom. The constructor adds one for each sheave
    /// present at that moment, and RefreshSheaves reconciles the set later.
    /// </summary>
    internal class CraneSheavesText : TextItem
    {
        private readonly CraneBoom craneBoom;

        public CraneSheavesText(IUniqueName item, CraneBoom craneBoom) :
            base(item)
        {
            this.craneBoom = craneBoom;
            foreach (CraneSheave sheave in craneBoom.CraneSheaves)
                AddItem(new CraneSheaveText(sheave));
        }

        public void RefreshSheaves()
        {
            // Removal works on a ToList snapshot, because RemoveItem changes Children while the
            // loop runs. For example, sheaves {A, B} with texts {A, C}: C is removed, B is added
            // and A is kept.
            foreach (CraneSheaveText child in Children.OfType<CraneSheaveText>().ToList())
            {
                if (!craneBoom.CraneSheaves.Any(i => i.Id == child.Id))
                {
                    RemoveItem(child);
                }
            }
            // Adds a text only for sheaves that have none yet, so repeated refreshes create no
            // duplicates. New texts go in through AddItem after the existing ones.
            foreach (CraneSheave sheave in craneBoom.CraneSheaves)
            {
                if (Children.OfType<CraneSheaveText>().FirstOrDefault(i => i.CraneSheave.Id == sheave.Id) == null)
                {
                    AddItem(new CraneSheaveText(sheave));
                }
            }
        }

        public void UpdateData(TimeSpan systemTime)
        {
            // Only children of type CraneSheaveText are updated.
            foreach (CraneSheaveText target in Children.OfType<CraneSheaveText>())
                target.UpdateData(systemTime);
        }
    }

    /// <summary>
    /// Text for one sheave: attributes, coordinate, elevation and radius, with the hook text nested
    /// below them.
    /// </summary>
    internal class CraneSheaveText : TextItem
    {
        private readonly CraneSheave sheave;
        private readonly AttributesText attributesText;
        private readonly Coordinate2DText coordinateText;
        private readonly ElevationText elevationText;
        private readonly TextItem<Length> radiusText;
        private readonly CraneHookText hookText;

        public CraneSheaveText(CraneSheave sheave) : base(sheave)
        {
            this.sheave = sheave;
            IsTemplateable = true;

            attributesText = new AttributesText(
                UniqueName.CreateForNamespace(Id, "Attributes"),
                sheave);

            coordinateText = new Coordinate2DText(
                UniqueName.CreateForNamespace(Id, "Coordinate", "Coordinate"),
                () => Geodesy.Instance.WGS84);

            elevationText = new ElevationText(
                UniqueName.CreateForNamespace(Id, "Elevation", "Elevation"), true);

            radiusText = new TextItem<Length>(
                UniqueName.CreateForNamespace(Id, "Radius", "Radius"), o => o.ToDistanceString());

            AddItem(attributesText);
            AddItem(coordinateText);
            AddItem(elevationText);
            AddItem(radiusText);

            hookText = new CraneHookText(sheave.CraneHook);
            AddItem(hookText);
        }

        /// <summary>
        /// RefreshSheaves uses this to match texts to sheaves by Id.
        /// </summary>
        public CraneSheave CraneSheave => sheave;

        /// <summary>
        /// Reads the values UpdatePosition last stored. Projected2D is computed lazily on its first
        /// read after a new position, then the hook text is refreshed.
        /// </summary>
        public void UpdateData(TimeSpan systemTime)
        {
            Geographic2D position = sheave.Geographic2D;
            coordinateText.UpdateData(systemTime, position, sheave.Projected2D);
            elevationText.UpdateData(systemTime, sheave.Elevation);
            radiusText.UpdateData(systemTime, sheave.Radius);
            hookText.UpdateData(systemTime);
        }
    }

    /// <summary>
    /// Text for one hook: coordinate, elevation, radius, payout and tension, refreshed only through
    /// UpdateData.
    /// </summary>
    internal class CraneHookText : TextItem
    {
        private readonly CraneHook hook;
        private readonly Coordinate2DText coordinateText;
        private readonly ElevationText elevationText;
        private readonly TextItem<Length> radiusText;
        private readonly TextItem<Length> payoutText;
        private readonly TextItem<Force> tensionText;

        public CraneHookText(CraneHook hook) : base(hook)
        {
            this.hook = hook;
            IsTemplateable = true;
            
            coordinateText = new Coordinate2DText(
                UniqueName.CreateForNamespace(Id, "Coordinate", "Coordinate"),
                () => Geodesy.Instance.WGS84);

            elevationText = new ElevationText(
                UniqueName.CreateForNamespace(Id, "Elevation", "Elevation"), true);

            radiusText = new TextItem<Length>(
                UniqueName.CreateForNamespace(Id, "Radius", "Radius"), o => o.ToDistanceString());

            payoutText = new TextItem<Length>(
                UniqueName.CreateForNamespace(Id, "Payout", "Payout"), o => o.ToDistanceString());

            tensionText = new TextItem<Force>(
                UniqueName.CreateForNamespace(Id, "Tension", "Tension"), o => o.ToForceDisplayString());

            AddItem(coordinateText);
            AddItem(elevationText);
            AddItem(radiusText);
            AddItem(payoutText);
            AddItem(tensionText);
        }

        /// <summary>
        /// Called from CraneSheaveText.UpdateData with the same systemTime, so the hook fields
        /// share the sheave's timestamp.
        /// </summary>
        public void UpdateData(TimeSpan systemTime)
        {
            Geographic2D position = hook.Geographic2D;
            coordinateText.UpdateData(systemTime, position, hook.Projected2D);
            elevationText.UpdateData(systemTime, hook.Elevation);
            radiusText.UpdateData(systemTime, hook.Radius);
            payoutText.UpdateData(systemTime, hook.Payout);
            tensionText.UpdateData(systemTime, hook.Tension);
        }
    }
}
