/*
 * Holds environment settings read from an XML element's attributes; the Create factory and the
 * XElement constructor both run FromXElement, which overlays only the attributes that are present
 * onto the current values.
 */
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class Environmental
    {
        public static Environmental Create(XElement element)
        {
            Environmental ret = new Environmental();
            ret.FromXElement(element);
            return ret;
        }

        public Environmental()
        {
        }

        public Environmental(XElement element)
        {
            FromXElement(element);
        }

        public int MaxOperatingRange { get; set; }

        public string SoundSpeedMethod { get; set; }

        public double MeanSoundSpeed { get; set; }

        public double SurfaceSoundSpeed { get; set; }

        public double Latitude { get; set; }

        public bool AutoLatitudeFlag { get; set; }

        public string UTMZone { get; set; }

        public double Convergence { get; set; }

        /// <summary>
        /// A null element leaves every property unchanged. Each cast gives null when its attribute
        /// is absent, so the ?? keeps the existing value. A present attribute whose text cannot be
        /// parsed as the target type makes the cast throw FormatException, which stops the update
        /// partway and leaves the earlier properties already changed.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            MaxOperatingRange = (int?) element.Attribute("MaxOperatingRange") ?? MaxOperatingRange;
            SoundSpeedMethod = (string) element.Attribute("SoundSpeedMethod") ?? SoundSpeedMethod;
            MeanSoundSpeed = (double?) element.Attribute("MeanSoundSpeed") ?? MeanSoundSpeed;
            SurfaceSoundSpeed = (double?) element.Attribute("SurfaceSoundSpeed") ?? SurfaceSoundSpeed;
            Latitude = (double?) element.Attribute("Latitude") ?? Latitude;
            AutoLatitudeFlag = (bool?) element.Attribute("AutoLatitudeFlag") ?? AutoLatitudeFlag;
            UTMZone = (string) element.Attribute("UTMZone") ?? UTMZone;
            Convergence = (double?) element.Attribute("Convergence") ?? Convergence;
        }
    }
}
