/*
 * Holds the device's position-aiding choice: a switching method with a switch depth, the surface,
 * subsea and manual sources, and one PositionAidingConfig each for SUSBL, GPS and XPOS. Instances
 * can be copied, saved to and loaded from XML, and compared member by member; copies get their own
 * nested config objects.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Models
{
    class PositionAidingSwitchingConfig : IEquatable<PositionAidingSwitchingConfig>
    {
        public PositionAidingSwitchingConfig()
        {
            // Defaults: manual switching, 20 m switch depth, XPOS at the surface, SUSBL subsea and
            // SUSBL as the manual choice.
            SwitchDepth = Length.FromMetres(20);
            SwitchingMethod = SwitchingMethod.Manual;
            SurfaceSource = PositionAidingSection.XPOS;
            SubseaSource = PositionAidingSection.SUSBL;
            ManualSource = PositionAidingSection.SUSBL;
            SUsblAidingConfig = new PositionAidingConfig(PositionAidingSection.SUSBL);
            GpsAidingConfig = new PositionAidingConfig(PositionAidingSection.GPS);
            XposAidingConfig = new PositionAidingConfig(PositionAidingSection.XPOS);
        }

        public PositionAidingSwitchingConfig(PositionAidingSwitchingConfig other)
        {
            // Every value comes from other through UpdateFrom, so a null other throws
            // NullReferenceException there.
            UpdateFrom(other);
        }

        public void UpdateFrom(PositionAidingSwitchingConfig other)
        {
            SubseaSource = other.SubseaSource;
            SwitchDepth = other.SwitchDepth;
            SwitchingMethod = other.SwitchingMethod;
            SurfaceSource = other.SurfaceSource;
            ManualSource = other.ManualSource;
            // New PositionAidingConfig objects are built from other's, so the two instances never
            // share nested config objects.
            SUsblAidingConfig = new PositionAidingConfig(other.SUsblAidingConfig);
            GpsAidingConfig = new PositionAidingConfig(other.GpsAidingConfig);
            XposAidingConfig = new PositionAidingConfig(other.XposAidingConfig);
        }

        public XElement ToXElement(XName name)
        {
            var el = new XElement(name);
            el.Add(SwitchDepth.ToXElement("SwitchDepth"), 
                SUsblAidingConfig.ToXElement("SUsblAidingConfig"),
                GpsAidingConfig.ToXElement("GpsAidingConfig"), 
                XposAidingConfig.ToXElement("XposAidingConfig")
            );
            // Enums are written as their names, which FromXElement reads back with
            // GetElementValue.
            el.Add(new XElement("SwitchingMethod", SwitchingMethod));
            el.Add(new XElement("SurfaceSource", SurfaceSource));
            el.Add(new XElement("SubseaSource", SubseaSource));
            el.Add(new XElement("ManualSource", ManualSource));            
            return el;
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;

            // Nested configs are updated in place, so references taken to them earlier see the
            // loaded values.
            SUsblAidingConfig.FromXElement(element.Element("SUsblAidingConfig"));
            GpsAidingConfig.FromXElement(element.Element("GpsAidingConfig"));
            XposAidingConfig.FromXElement(element.Element("XposAidingConfig"));

            SwitchingMethod = element.GetElementValue<SwitchingMethod>("SwitchingMethod");          
            
            SurfaceSource = element.GetElementValue<PositionAidingSection>("SurfaceSource");
            SubseaSource = element.GetElementValue<PositionAidingSection>("SubseaSource");
            ManualSource = element.GetElementValue<PositionAidingSection>("ManualSource");

            SwitchDepth = new Length(element.Element("SwitchDepth"), SwitchDepth);
        }

        public PositionAidingConfig GpsAidingConfig { get; private set; }

        public PositionAidingConfig XposAidingConfig { get; private set; }

        public PositionAidingConfig SUsblAidingConfig { get; private set; }
        public SwitchingMethod SwitchingMethod { get; set; }
        public Length SwitchDepth { get; set; }

        public PositionAidingSection SurfaceSource { get; set; }
        public PositionAidingSection SubseaSource { get; set; }
        public PositionAidingSection ManualSource { get; set; }
        public bool Equals(PositionAidingSwitchingConfig other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            // Null is unequal and the same instance is equal; otherwise all three nested configs
            // and all five scalar settings must match.
            return GpsAidingConfig.Equals(other.GpsAidingConfig) 
                && XposAidingConfig.Equals(other.XposAidingConfig) 
                && SUsblAidingConfig.Equals(other.SUsblAidingConfig) 
                && SwitchingMethod == other.SwitchingMethod 
                && SwitchDepth.Equals(other.SwitchDepth) 
                && SurfaceSource == other.SurfaceSource
                && SubseaSource == other.SubseaSource 
                && ManualSource == other.ManualSource;
        }
    }
}
