/*
 * Holds the display settings for one vessel, keyed by MMSI: the name text, 2D and 3D graphics,
 * range rings, ring styling and a track history length. It can be deep-copied, written to and read
 * from XML, and compared field by field. FromXElement loads the existing nested config objects in
 * place and leaves a scalar setting unchanged when its element is absent, so a partial element
 * overlays the current values. HistoryLength is clamped to 0–1000 on every assignment, including
 * during loading.
 */
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.Maps;
using ElleVo.NavViewCore.Visualizations;
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace ElleVo.Ais.Models
{
    internal class AisTargetGraphicConfig : IEquatable<AisTargetGraphicConfig>
    {
        private int historyLength;

        /// <summary>
        /// Every reference member starts as a new object rather than null, because ToXElement,
        /// FromXElement and Equals call methods on them directly.
        /// </summary>
        public AisTargetGraphicConfig()
        {
            MMSI = 0;
            TextConfig = new TextGraphicConfig();
            ObjectGraphics2DConfig = new ObjectGraphics2DConfig();
            Visual3DObjectConfig = new Visual3DObjectConfig();
            Rings = new RingSet();
            RingGraphicsConfig = new EntityConfig();
            DisplayName = string.Empty;
            HistoryLength = 0;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public AisTargetGraphicConfig(AisTargetGraphicConfig other)
        {
            // Each nested config is rebuilt with new, so the copy holds its own nested instances
            // instead of sharing the source's. The other argument must not be null.
            MMSI = other.MMSI;
            ShowVesselType = other.ShowVesselType;
            ShowVesselState = other.ShowVesselState;
            DisplayName = other.DisplayName;
            TextConfig = new TextGraphicConfig(other.TextConfig);
            ObjectGraphics2DConfig = new ObjectGraphics2DConfig(other.ObjectGraphics2DConfig);
            Visual3DObjectConfig = new Visual3DObjectConfig(other.Visual3DObjectConfig);
            Default3DGraphic = other.Default3DGraphic;
            Rings = new RingSet(other.Rings);
            RingGraphicsConfig = new EntityConfig(other.RingGraphicsConfig);
            HistoryLength = other.HistoryLength;
        }

        public XElement ToXElement(XName name)
        {

            // The 2D graphics are written under "Graphics" and the 3D graphics under "Graphics3D".
            // FromXElement reads the same names, so renaming either side breaks round-tripping.
            var element = new XElement(name,
                new XElement("MMSI", MMSI),
                new XElement("ShowVesselType", ShowVesselType),
                new XElement("ShowVesselState", ShowVesselState),
                new XElement("DisplayName", DisplayName),
                TextConfig.ToXElement("TextConfig"),
                ObjectGraphics2DConfig.ToXElement("Graphics"),
                new XElement("Default3DGraphic", Default3DGraphic),
                Visual3DObjectConfig.ToXElement("Graphics3D"),
                Rings.ToXElement("Rings"),
                RingGraphicsConfig.ToXElement("RingGraphics"),
                new XElement("HistoryLength", HistoryLength));

            return element;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every setting unchanged.
            if (element == null)
            {
                return;
            }

            // MMSI uses a non-nullable cast, so a missing MMSI element makes the explicit
            // XElement-to-uint conversion throw. The nullable casts below fall back to the current
            // value instead.
            MMSI = (uint)element.Element("MMSI");
            ShowVesselType = (bool?)element.Element("ShowVesselType") ?? ShowVesselType;
            ShowVesselState = (bool?)element.Element("ShowVesselState") ?? ShowVesselState;
            DisplayName = (string)element.Element("DisplayName") ?? DisplayName;
            TextConfig.FromXElement(element.Element("TextConfig"));
            ObjectGraphics2DConfig.FromXElement(element.Element("Graphics"));
            Visual3DObjectConfig.FromXElement(element.Element("Graphics3D"));
            Default3DGraphic = (bool?)element.Element("Default3DGraphic") ?? Default3DGraphic;
            Rings.FromXElement(element.Element("Rings"));
            RingGraphicsConfig.FromXElement(element.Element("RingGraphics"));
            // Loaded values go through the clamp too, so 5000 becomes 1000 and -3 becomes 0.
            HistoryLength = (int?)element.Element("HistoryLength") ?? HistoryLength;
        }

        public uint MMSI { get; set; }
        public bool ShowVesselType { get; set; }
        public bool ShowVesselState { get; set; }

        /// <summary>
        /// Get or set a string displayed/printed with the graphic.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Get or set the object that describes the current text.
        /// </summary>
        public TextGraphicConfig TextConfig { get; set; }
        /// <summary>
        /// Get or set the 2D graphics for this item, if any.
        /// </summary>
        public ObjectGraphics2DConfig ObjectGraphics2DConfig { get; set; }

        /// <summary>
        /// Flag indicating whether the default 3D mooring or 3D model is shown instead for this target.
        /// </summary>
        public bool Default3DGraphic { get; set; }
        /// <summary>
        /// Get or set the 3D graphics for this item, if any.
        /// </summary>
        public Visual3DObjectConfig Visual3DObjectConfig { get; set; }

        public RingSet Rings { get; set; }

        public EntityConfig RingGraphicsConfig { get; set; }

        public int HistoryLength
        {
            get { return historyLength; }
            // Clamps to the range 0 to 1000. For example, 1200 is stored as 1000 and -1 as 0.
            set { historyLength = MathHelpers.Clamp(value, 0, 1000); }
        }

        /// <summary>
        /// Null is never equal, and the same reference is always equal. Otherwise every persisted
        /// setting must match, and nested objects are compared with their own Equals.
        /// </summary>
        public bool Equals(AisTargetGraphicConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return MMSI == other.MMSI &&
                   DisplayName == other.DisplayName &&
                   ShowVesselType == other.ShowVesselType &&
                   ShowVesselState == other.ShowVesselState &&
                   TextConfig.Equals(other.TextConfig) &&
                   ObjectGraphics2DConfig.Equals(other.ObjectGraphics2DConfig) &&
                   Visual3DObjectConfig.Equals(other.Visual3DObjectConfig) &&
                   Default3DGraphic.Equals(other.Default3DGraphic) &&
                   Rings.Equals(other.Rings) &&
                   RingGraphicsConfig.Equals(other.RingGraphicsConfig) &&
                   HistoryLength == other.HistoryLength;
        }
    }
}
