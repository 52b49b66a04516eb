/*
 * Holds the vertical correction and sensor lever-arm settings for elevation and altitude
 * observations. Each type is built either with zeroed defaults or from an XML element. ToXElement
 * writes it back under the same child names the XML constructor reads (C-O, SigmaC-O, Offset,
 * SigmaOffsets), so a saved element can be read back in. ElevationConfiguration carries sigmas for
 * both the correction and the offset, while AltitudeConfiguration keeps only the correction and
 * the offset.
 */
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class ElevationConfiguration : IObservationConfiguration, ISensorOffset
    {
        public ElevationConfiguration()
        {
            ElevationCorrection = Length.FromDistance(0);
            SigmaElevationCorrection = Length.FromDistance(0);
            SensorOffset = new Engineering3D(Length.FromDistance(0), Length.FromDistance(0), Length.FromDistance(0));
            SensorOffsetSigma = new Engineering3D(Length.FromDistance(0), Length.FromDistance(0), Length.FromDistance(0));
        }

        /// <summary>
        /// C-O and Offset are read without a presence check, but the two sigma elements are
        /// optional. A missing SigmaC-O becomes Length.Invalid, and a missing SigmaOffsets becomes
        /// three Length.Empty components, not the zero lengths the parameterless constructor uses.
        /// </summary>
        public ElevationConfiguration(XElement xElement)
        {
            ElevationCorrection = new Length(xElement.Element("C-O"));
            SigmaElevationCorrection = xElement.Element("SigmaC-O") != null ? new Length(xElement.Element("SigmaC-O")) : Length.Invalid;
            SensorOffset = new Engineering3D(xElement.Element("Offset"));

            var sigmaOffsets = xElement.Element("SigmaOffsets");
            SensorOffsetSigma = sigmaOffsets != null
                ? new Engineering3D(sigmaOffsets)
                : new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
        }
        
        /// <summary>
        /// All four children are always written, so an element read without sigmas is saved with
        /// whatever Invalid or Empty values the fallbacks produced.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                ElevationCorrection.ToXElement("C-O"),
                SigmaElevationCorrection.ToXElement("SigmaC-O"),
                SensorOffset.ToXElement("Offset"),
                SensorOffsetSigma.ToXElement("SigmaOffsets"));
        }

        public Length ElevationCorrection { get; set; }

        public Length SigmaElevationCorrection { get; set; }

        public Engineering3D SensorOffset { get; set; }
        public Engineering3D SensorOffsetSigma { get; set; }

        /// <summary>
        /// Shows only the elevation correction; offsets and sigmas are left out.
        /// </summary>
        public override string ToString()
        {
            return $"ΔZ:{ElevationCorrection.ToString()}";
        }
    }

    public class AltitudeConfiguration : IObservationConfiguration
    {
        public AltitudeConfiguration()
        {
            AltitudeCorrection = Length.FromDistance(0);

            SensorOffset = new Engineering3D(Length.FromDistance(0), Length.FromDistance(0), Length.FromDistance(0));
        }

        public AltitudeConfiguration(XElement xElement)
        {
            AltitudeCorrection = new Length(xElement.Element("C-O"));

            SensorOffset = new Engineering3D(xElement.Element("Offset"));
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, AltitudeCorrection.ToXElement("C-O"), SensorOffset.ToXElement("Offset"));
        }

        public Length AltitudeCorrection { get; set; }

        public Engineering3D SensorOffset { get; set; }

        public override string ToString()
        {
            return $"ΔZ:{AltitudeCorrection.ToString()}";
        }
    }
}
