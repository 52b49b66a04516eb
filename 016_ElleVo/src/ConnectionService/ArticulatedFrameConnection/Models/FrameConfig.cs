/*
 * Holds the editable settings of one articulated frame: its identity and name, the axis it rotates
 * about, four observation-provider settings for rotation and X, Y, Z translation, its reference
 * points and its display settings. New frames get defaults, and the CreateNext helpers name a new
 * frame after a neighbour. The copy constructor copies a frame, and Create reads one back by
 * taking the Id from XML before FromXElement fills in the rest. ToXElement and FromXElement use
 * the same child element names, so a saved frame reloads into an equal one, and Equals compares
 * every setting, including the nested ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models {
    class FrameConfig : IEquatable<FrameConfig> {
        /// <summary>
        /// The explicit Guid cast of the Id child throws if that child is missing or is not a Guid,
        /// so a frame can only be loaded when its Id was saved; FromXElement itself never reads Id.
        /// </summary>
        public static FrameConfig Create(XElement element) {
            FrameConfig config = new FrameConfig((Guid) element.Element(nameof(Id)));
            config.FromXElement(element);

            return config;
        }

        /// <summary>
        /// Gives a new frame with a fresh Id and default settings; when the sequence has items,
        /// only the name is derived from the last item's name through IncrementAlphanumeric. An
        /// empty sequence yields the default name, and a null sequence throws from LastOrDefault.
        /// </summary>
        public static FrameConfig CreateNext(IEnumerable<FrameConfig> existing) {
            FrameConfig newItem = new FrameConfig();

            FrameConfig lastItem = existing.LastOrDefault();
            if (lastItem == null) {
                return newItem;
            }

            newItem.Name = lastItem.Name.IncrementAlphanumeric();

            return newItem;
        }

        /// <summary>
        /// Works like the overload above but names the new frame after the chosen item; a null
        /// selection gives the defaults.
        /// </summary>
        public static FrameConfig CreateNext(FrameConfig selectedItem) {
            FrameConfig newItem = new FrameConfig();

            if (selectedItem == null) {
                return newItem;
            }

            newItem.Name = selectedItem.Name.IncrementAlphanumeric();

            return newItem;
        }

        public FrameConfig() : this(Guid.NewGuid()) {
        }

        /// <summary>
        /// Every provider setting starts with Empty ConstantValue and CMinusO and a MaxAge of 600
        /// seconds, and the axis is Z. The reference-point list starts empty but not null, which
        /// FromXElement (Clear) and Equals rely on.
        /// </summary>
        public FrameConfig(Guid id) {
            Id = id;
            Name = "Frame";
            RotationAxis = RotationAxis.Z;
            RotationConfig = new ObservationDataProviderExConfig<AngleObservation, Angle>(e => (Angle?) e) {
                                 ConstantValue = Angle.Empty,
                                 CMinusO = Angle.Empty,
                                 MaxAge = TimeSpan.FromSeconds(600)
                             };
            XTranslationConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(element => (Length?) element) {
                                     ConstantValue = Length.Empty,
                                     CMinusO = Length.Empty,
                                     MaxAge = TimeSpan.FromSeconds(600)
                                 };
            YTranslationConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(element => (Length?) element) {
                                     ConstantValue = Length.Empty,
                                     CMinusO = Length.Empty,
                                     MaxAge = TimeSpan.FromSeconds(600)
                                 };
            ZTranslationConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(element => (Length?) element) {
                                     ConstantValue = Length.Empty,
                                     CMinusO = Length.Empty,
                                     MaxAge = TimeSpan.FromSeconds(600)
                                 };
            ReferencePoints = new List<ReferencePointConfig>();
            GraphicsConfig = new FrameGraphicsConfig();
        }

        /// <summary>
        /// Creates new provider, reference-point and graphics objects from the other frame's, so
        /// adding or removing reference points on the copy leaves the source list untouched. Id is
        /// kept, so the copy Equals its source until it is edited.
        /// </summary>
        public FrameConfig(FrameConfig other) {
            Id = other.Id;
            Name = other.Name;
            RotationAxis = other.RotationAxis;
            RotationConfig = new ObservationDataProviderExConfig<AngleObservation, Angle>(other.RotationConfig);
            XTranslationConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(other.XTranslationConfig);
            YTranslationConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(other.YTranslationConfig);
            ZTranslationConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(other.ZTranslationConfig);
            ReferencePoints = new List<ReferencePointConfig>(other.ReferencePoints.Select(i => new ReferencePointConfig(i)));
            GraphicsConfig = new FrameGraphicsConfig(other.GraphicsConfig);
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public RotationAxis RotationAxis { get; set; }

        public ObservationDataProviderExConfig<AngleObservation, Angle> RotationConfig { get; set; }

        public ObservationDataProviderExConfig<DistanceObservation, Length> XTranslationConfig { get; set; }

        public ObservationDataProviderExConfig<DistanceObservation, Length> YTranslationConfig { get; set; }

        public ObservationDataProviderExConfig<DistanceObservation, Length> ZTranslationConfig { get; set; }

        public List<ReferencePointConfig> ReferencePoints { get; set; }

        public FrameGraphicsConfig GraphicsConfig { get; set; }

        /// <summary>
        /// Reference points are written inside a ReferencePoints container with one ReferencePoint
        /// child each, which is the shape FromXElement looks for when reading.
        /// </summary>
        public XElement ToXElement(XName name) {
            XElement root = new XElement(name,
                                         new XElement(nameof(Id), Id),
                                         new XElement(nameof(Name), Name),
                                         new XElement(nameof(RotationAxis), RotationAxis),
                                         RotationConfig.ToXElement("Rotation"),
                                         XTranslationConfig.ToXElement("XTranslation"),
                                         YTranslationConfig.ToXElement("YTranslation"),
                                         ZTranslationConfig.ToXElement("ZTranslation")
                                        );

            root.Add(ReferencePoints.ToArrayXElement(m => m.ToXElement("ReferencePoint"), "ReferencePoints"));
            root.Add(GraphicsConfig.ToXElement("Graphics"));

            return root;
        }

        /// <summary>
        /// A null element leaves all settings as they are; otherwise each missing child keeps its
        /// current value, so partial XML only overlays what it contains.
        /// </summary>
        public void FromXElement(XElement element) {
            if (element == null) {
                return;
            }

            Name = (string) element.Element(nameof(Name)) ?? Name;
            RotationAxis = element.GetElementValue(nameof(RotationAxis), RotationAxis);
            RotationConfig.FromXElement(element.Element("Rotation"));
            XTranslationConfig.FromXElement(element.Element("XTranslation"));
            YTranslationConfig.FromXElement(element.Element("YTranslation"));
            ZTranslationConfig.FromXElement(element.Element("ZTranslation"));

            // The list is replaced only when the container exists: with no container the current
            // points stay, while an empty container clears them.
            XElement referencePointsElement = element.Element("ReferencePoints");
            if (referencePointsElement != null) {
                ReferencePoints.Clear();
                foreach (ReferencePointConfig config in referencePointsElement.FromArrayXElement(ReferencePointConfig.Create, "ReferencePoint")) {
                    // Null entries from FromArrayXElement are skipped, so the list never holds
                    // null.
                    if (config == null) {
                        continue;
                    }

                    ReferencePoints.Add(config);
                }
            }

            GraphicsConfig.FromXElement(element.Element("Graphics"));
        }

        /// <summary>
        /// Two frames are equal only when Id, name, axis, every reference point and every nested
        /// provider and graphics setting match; a null argument is never equal.
        /// </summary>
        public bool Equals(FrameConfig other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return Id == other.Id
                   && Name == other.Name
                   && RotationAxis == other.RotationAxis
                   && ReferencePoints.EqualsAll(other.ReferencePoints)
                   && RotationConfig.Equals(other.RotationConfig)
                   && XTranslationConfig.Equals(other.XTranslationConfig)
                   && YTranslationConfig.Equals(other.YTranslationConfig)
                   && ZTranslationConfig.Equals(other.ZTranslationConfig)
                   && GraphicsConfig.Equals(other.GraphicsConfig);
        }
    }
}
