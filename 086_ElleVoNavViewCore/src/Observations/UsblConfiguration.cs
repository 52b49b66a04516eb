/*
 * Three configuration types for position-like sources, each built with defaults or from an XML
 * element and saved by ToXElement under the element names its constructor reads. UsblConfiguration
 * and BodyStateConfiguration share one layout: an Offset plus optional SigmaOffsets, empty lengths
 * by default, exposed through IPosition3DCorrection. TotalStationConfiguration instead holds
 * vertical and horizontal angle corrections and a sensor offset, zero-valued by default, with no
 * sigmas.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public class UsblConfiguration : IPosition3DCorrection
    {
        public UsblConfiguration()
        {
            Offset = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
            SigmaOffsets = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
        }

        public UsblConfiguration(XElement xElement)
        {
            Offset = new Engineering3D(xElement.Element("Offset"));

            // A missing SigmaOffsets element yields three Length.Empty components; Offset is read
            // with no such check.
            XElement sigmaOffsets = xElement.Element("SigmaOffsets");
            if (sigmaOffsets != null)
                SigmaOffsets = new Engineering3D(sigmaOffsets);
            else
                SigmaOffsets = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                Offset.ToXElement("Offset"),
                SigmaOffsets.ToXElement("SigmaOffsets"));
        }

        public Engineering3D Offset { get; set; }
        public Engineering3D SigmaOffsets { get; set; }

        public override string ToString()
        {
            return $"{Offset}"; 
        }
    }

    public class TotalStationConfiguration : IObservationConfiguration
    {
        /// <summary>
        /// Defaults are explicit zero angles and zero lengths rather than Empty values, in the same
        /// style as AltitudeConfiguration.
        /// </summary>
        public TotalStationConfiguration()
        {
            VerticalAngleCMinusO = Angle.FromDegrees(0);
            HorizontalAngleCMinusO = Angle.FromDegrees(0);
            SensorOffset = new Engineering3D(Length.FromDistance(0), Length.FromDistance(0), Length.FromDistance(0));
        }

        /// <summary>
        /// All three elements are read without presence checks. The angles use the single-argument
        /// Angle constructor, not the two-argument form used for heading corrections elsewhere in
        /// these files.
        /// </summary>
        public TotalStationConfiguration(XElement xElement)
        {
            VerticalAngleCMinusO = new Angle(xElement.Element("VerticalAngleCMinusO"));
            HorizontalAngleCMinusO = new Angle(xElement.Element("HorizontalAngleCMinusO"));
            SensorOffset = new Engineering3D(xElement.Element("Offset"));
        }

        /// <summary>
        /// Writes every property, so the element round-trips through the XML constructor.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                VerticalAngleCMinusO.ToXElement("VerticalAngleCMinusO"),
                HorizontalAngleCMinusO.ToXElement("HorizontalAngleCMinusO"),
                SensorOffset.ToXElement("Offset"));
        }

        public Angle VerticalAngleCMinusO { get; set; }

        public Angle HorizontalAngleCMinusO { get; set; }

        public Engineering3D SensorOffset { get; set; }

        /// <summary>
        /// Joins the two angle corrections and the offset with commas, using each value's default
        /// formatting.
        /// </summary>
        public override string ToString()
        {
            return $"{VerticalAngleCMinusO.ToString()},{HorizontalAngleCMinusO.ToString()},{SensorOffset.ToString()}";
        }
    }


    public class BodyStateConfiguration : IPosition3DCorrection
    {
        public BodyStateConfiguration()
        {
            Offset = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
            SigmaOffsets = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
        }

        public BodyStateConfiguration(XElement xElement)
        {
            Offset = new Engineering3D(xElement.Element("Offset"));

            // Uses the same optional SigmaOffsets fallback as UsblConfiguration: a missing element
            // means three empty lengths.
            XElement sigmaOffsets = xElement.Element("SigmaOffsets");
            if (sigmaOffsets != null)
                SigmaOffsets = new Engineering3D(sigmaOffsets);
            else
                SigmaOffsets = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                Offset.ToXElement("Offset"),
                SigmaOffsets.ToXElement("SigmaOffsets"));
        }

        public Engineering3D Offset { get; set; }
        public Engineering3D SigmaOffsets { get; set; }

        public override string ToString()
        {
            return $"{Offset}";
        }
    }

}
