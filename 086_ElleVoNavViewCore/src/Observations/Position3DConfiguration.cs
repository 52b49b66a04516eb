/*
 * Holds a 3D position offset and its per-axis sigmas, read from and written to XML under Offset
 * and SigmaOffsets. All components are Length.Empty when the object is built without XML.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public class Position3DConfiguration : IPosition3DCorrection
    {
        public Position3DConfiguration()
        {
            Offset = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
            SigmaOffsets = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
        }

        public Position3DConfiguration(XElement xElement)
        {
            Offset = new Engineering3D(xElement.Element("Offset"));

            // SigmaOffsets is optional in the XML and falls back to three empty lengths; Offset is
            // read with no presence check.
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

        /// <summary>
        /// Looks only at the three Offset components; sigma values do not affect the result.
        /// </summary>
        public bool IsEmpty => Offset.X.IsEmpty && Offset.Y.IsEmpty && Offset.Z.IsEmpty;

        public override string ToString()
        {
            return $"{Offset.ToString()}";
        }
    }
}
