/*
 * Models one crane boom. Its saved configuration (name, description, pivot offset, body visual and
 * sheave list) round-trips through ToXElement and FromXElement, while its live pose arrives
 * through UpdatePosition and is never serialized. The constructor builds two parallel trees under
 * the boom: a guidance tree with a body node and a sheaves group, and a data-source tree with
 * geographic, elevation, heading, pitch-roll and sheaves children. SetCraneSheaves keeps the
 * sheave list and both sheaves groups in step, matching sheaves by Id. Projected2D and GridHeading
 * are derived lazily and are rebuilt whenever the setter of their source value runs.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Cranes.Models
{
    internal class CraneBoom : IUniqueName
    {
        private DataSource dataSource;
        private Geographic2DDataSource geographic2DDataSource;
        private DataSource<ElevationObservation> elevationDataSource;
        private DataSource<HeadingObservation> headingDataSource;
        private DataSource<PitchRollObservation> pitchRollDataSource;
        /// <summary>
        /// Group node whose children are the DataSource of each sheave in craneSheaves;
        /// SetCraneSheaves adds and removes them together with the list entries.
        /// </summary>
        private DataSource sheavesDataSource;
        private GuidanceBody craneBoomBodyGuidance;
        private GuidanceObject sheavesGuidanceObject;
        private List<CraneSheave> craneSheaves;
        private Geographic2D geographic2D;
        private Angle heading;
        /// <summary>
        /// Recreated by the Heading setter; the constructor assigns Heading, so this holder exists
        /// before GridHeading can be read.
        /// </summary>
        private Lazy<Angle> lazyGridHeading;

        public CraneBoom(Guid id)
        {
            Id = id;
            Name = DefaultCraneBoomName;
            Description = Description;
            BodyVisual = new BodyVisual();
            BoomPivotPointOffset = new Engineering3D();
            // These go through the property setters, which also create the lazy Projected2D and
            // GridHeading holders, so both holders exist before the first UpdatePosition.
            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            Heading = Angle.Invalid;
            Pitch = Angle.Invalid;
            Roll = Angle.Invalid;
            craneSheaves = new List<CraneSheave>();

            GuidanceObject = new GuidanceObject(this);
            craneBoomBodyGuidance = new GuidanceBody(UniqueName.CreateForNamespace(id, "BoomBody", "Boom"));
            GuidanceObject.AddChild(craneBoomBodyGuidance);
            sheavesGuidanceObject = new GuidanceObject(UniqueName.CreateForNamespace(id, "SheavesGuidance", "Sheaves"));
            GuidanceObject.AddChild(sheavesGuidanceObject);

            dataSource = DataSourceFactory.Create(this);
            geographic2DDataSource = Geographic2DDataSource.Create(id, "Geographic2D", () => Geodesy.Instance.Working);
            dataSource.AddChild(geographic2DDataSource);
            elevationDataSource = dataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
            headingDataSource = dataSource.AddChild<HeadingObservation>("Heading", "Heading");
            pitchRollDataSource = dataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
            sheavesDataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(Id, "Sheave", "Sheaves"));
            dataSource.AddChild(sheavesDataSource);
        }

        public XElement ToXElement(XName name)
        {
            // Writes configuration only; the live position, elevation, heading, pitch and roll are
            // not stored.
            var xElement = new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                BoomPivotPointOffset.ToXElement("BoomPivotPointOffset"));
            xElement.Add(BodyVisual.ToXElement("BodyVisual"));

            // The CraneSheaves element is written even when the list is empty, and FromXElement
            // then reads it as an empty sheave set.
            var cranesSheavesElement = new XElement("CraneSheaves", new XAttribute("Version", "1.0"));
            foreach (var sheave in craneSheaves)
            {
                cranesSheavesElement.Add(sheave.ToXElement("CraneSheave"));
            }

            xElement.Add(cranesSheavesElement);

            return xElement;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every existing value unchanged.
            if (element == null)
            {
                return;
            }

            Name = element.GetElementValue("Name", DefaultCraneBoomName);
            Description = element.GetElementValue("Description", string.Empty);

            // A missing BodyVisual keeps the current one, whereas BoomPivotPointOffset is always
            // rebuilt from whatever Element returns.
            var bodyVisualElement = element.Element("BodyVisual");
            if (bodyVisualElement != null) BodyVisual = new BodyVisual(bodyVisualElement);
            BoomPivotPointOffset = new Engineering3D(element.Element("BoomPivotPointOffset"));

            // Without a CraneSheaves element the current sheaves stay. With one, the loaded list
            // replaces them through SetCraneSheaves, so an empty element removes every sheave.
            var cranesSheavesElement = element.Element("CraneSheaves");
            if (cranesSheavesElement != null)
            {
                var sheavesList = new List<CraneSheave>();
                foreach (var el in cranesSheavesElement.Elements("CraneSheave"))
                {
                    // A sheave that fails to load is traced and skipped, so the rest of the list
                    // still loads; for example, three entries with the second malformed leave two
                    // sheaves.
                    try
                    {
                        sheavesList.Add(CraneSheave.Create(el));
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Failed to load crane sheave configuration: {0}", ex.Message));
                    }
                }
                SetCraneSheaves(sheavesList);
            }
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; internal set; }
        public Engineering3D BoomPivotPointOffset { get; set; }
        public BodyVisual BodyVisual { get; set; }
        public IEnumerable<CraneSheave> CraneSheaves
        {
            get { return craneSheaves; }
        }

        public DataSource DataSource
        {
            get { return dataSource; }
        }

        public GuidanceObject GuidanceObject { get; private set; }

        /// <summary>
        /// Each assignment replaces the lazy projection, so Projected2D is computed at most once
        /// per position and only when it is read.
        /// </summary>
        public Geographic2D Geographic2D
        {
            get { return geographic2D; }
            protected set
            {
                geographic2D = value;
                LazyProjected2D = new Lazy<Projected2D>(() => Geographic2D.ToProjected2D());
            }
        }

        private Lazy<Projected2D> LazyProjected2D { get; set; }

        public Projected2D Projected2D
        {
            get { return LazyProjected2D.Value; }
        }

        public Length Elevation { get; protected set; }

        /// <summary>
        /// The grid-heading lambda reads the heading and geographic2D fields when it is first
        /// evaluated, not when it is created, so it uses whatever position is current at that read.
        /// </summary>
        public Angle Heading
        {
            get { return heading; }
            protected set
            {
                heading = value;
                lazyGridHeading = new Lazy<Angle>(() => Geodesy.Instance.Working.TrueToGridHeading(heading, geographic2D));
            }
        }

        public Angle GridHeading
        {
            get { return lazyGridHeading.Value; }
        }

        public Angle Pitch { get; private set; }
        public Angle Roll { get; private set; }

        public event EventHandler<EventArgs> SheavesChanged;

        /// <summary>
        /// The handler is copied to a local so that an unsubscribe between the null check and the
        /// call cannot null it; exceptions thrown by subscribers are discarded.
        /// </summary>
        public void NotifySheavesChanged()
        {
            var handler = SheavesChanged;
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch { }
            }
        }

        /// <summary>
        /// Reconciles the current sheaves with the given list by Id. Entries missing from the new
        /// list are detached; the removal loop works on a ToList snapshot, so it can remove entries
        /// while iterating. Entries already present are updated in place with AssignFrom, so their
        /// data-source and guidance nodes stay attached, and new entries are attached. If the input
        /// repeats an Id, the first copy is added and the second is assigned onto it.
        /// SheavesChanged fires once per call, even when nothing differed.
        /// </summary>
        public void SetCraneSheaves(IList<CraneSheave> sheaves)
        {
            // Remove old sheaves
            foreach (var sheave in craneSheaves.ToList())
            {
                if (!sheaves.Any(i => i.Id == sheave.Id))
                {
                    craneSheaves.Remove(sheave);
                    sheavesDataSource.RemoveChild(sheave.DataSource);
                    sheavesGuidanceObject.RemoveChild(sheave.Guidance);
                }
            }

            // Add in missing sheaves
            foreach (var sheave in sheaves)
            {
                var s = craneSheaves.FirstOrDefault(i => i.Id == sheave.Id);
                if (s == null)
                {
                    craneSheaves.Add(sheave);
                    sheavesDataSource.AddChild(sheave.DataSource);
                    sheavesGuidanceObject.AddChild(sheave.Guidance);
                }
                else
                {
                    s.AssignFrom(sheave);
                }
            }

            NotifySheavesChanged();
        }

        /// <summary>
        /// Every pose value is overwritten from the sample, invalid ones included, so an invalid
        /// field clears the previous reading. Only valid values are published, and pitch-roll only
        /// when both angles are valid.
        /// </summary>
        public void UpdatePosition(TimeSpan systemTime, CraneBoomData data)
        {
            Geographic2D = data.Geographic2D;
            Elevation = data.Elevation;
            Pitch = data.Pitch;
            Roll = data.Roll;
            Heading = data.Heading;

            if (Geographic2D.IsValid)
            {
                geographic2DDataSource.Publish(new Geographic2DObservation(systemTime, Geographic2D));
            }

            if (Elevation.IsValid)
            {
                elevationDataSource.Publish(new ElevationObservation(systemTime, Elevation));
            }

            if (Heading.IsValid)
            {
                headingDataSource.Publish(new HeadingObservation(systemTime, Heading));
            }

            if (Pitch.IsValid && Roll.IsValid)
            {
                pitchRollDataSource.Publish(new PitchRollObservation(systemTime, Pitch, Roll));
            }

            // The body guidance receives all five values whether they are valid or not, then one
            // NotifyUpdated for the whole pose.
            craneBoomBodyGuidance.Geographic2D = Geographic2D;
            craneBoomBodyGuidance.Elevation = Elevation;
            craneBoomBodyGuidance.Heading = Heading;
            craneBoomBodyGuidance.Pitch = Pitch;
            craneBoomBodyGuidance.Roll = Roll;
            craneBoomBodyGuidance.NotifyUpdated();
        }

        /// <summary>
        /// Fallback name used by the constructor and when FromXElement finds no Name element.
        /// </summary>
        static string DefaultCraneBoomName = "Crane Boom";
    }
}
