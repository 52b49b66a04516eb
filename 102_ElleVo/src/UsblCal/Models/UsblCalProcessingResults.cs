/*
 * Holds the result of a USBL calibration: heading, pitch and roll offset angles, a scale factor,
 * and the standard deviation of each. It converts to and from a "CalibrationValues" XML element,
 * and the XElement constructor reads back what GetCalibrationValuesElement writes. UpdateFrom
 * copies every value, and equality compares all eight properties.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Xml.Linq;

namespace ElleVo.UsblCal.Models
{
    public class UsblCalProcessingResults : System.IEquatable<UsblCalProcessingResults>
    {
        #region Constructor

        /// <summary>
        /// Offsets start at Angle.Empty and Scale at 1. SigmaDeltaH, SigmaDeltaP and SigmaScale
        /// keep their type defaults.
        /// </summary>
        public UsblCalProcessingResults()
        {
            DeltaH = Angle.Empty;
            DeltaP = Angle.Empty;
            DeltaR = Angle.Empty;
            SigmaDeltaR = Angle.Empty;
            Scale = 1;
        }

        /// <summary>
        /// A null element leaves every property at its type default, so Scale is 0 here.
        /// </summary>
        public UsblCalProcessingResults(XElement element) => ReadCalibrationValuesElement(element);

        /// <summary>
        /// Copies all eight values through UpdateFrom, so a null argument throws.
        /// </summary>
        public UsblCalProcessingResults(UsblCalProcessingResults other) => UpdateFrom(other);

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the same children as GetCalibrationValuesElement and only replaces the root name,
        /// so ReadCalibrationValuesElement can still read the result.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = GetCalibrationValuesElement();
            element.Name = name;
            return element;
        }

        /// <summary>
        /// Assigns each property from other, so a later UpdateFrom on either object does not affect
        /// the other's properties.
        /// </summary>
        public void UpdateFrom(UsblCalProcessingResults other)
        {
            DeltaH = other.DeltaH;
            DeltaP = other.DeltaP;
            Scale = other.Scale;
            DeltaR = other.DeltaR;

            SigmaDeltaH = other.SigmaDeltaH;
            SigmaDeltaR = other.SigmaDeltaR;
            SigmaDeltaP = other.SigmaDeltaP;
            SigmaScale = other.SigmaScale;
        }

        #endregion

        #region Properties

        public Angle DeltaH { get; set; }

        public Angle DeltaR { get; set; }

        public Angle DeltaP { get; set; }

        public double Scale { get; set; }

        public Angle SigmaDeltaH { get; set; }

        public Angle SigmaDeltaR { get; set; }

        public Angle SigmaDeltaP { get; set; }

        public double SigmaScale { get; set; }

        #endregion

        #region Serialization

        /// <summary>
        /// Angles are written through Angle.ToXElement and the two scale values as plain element
        /// values. Child order does not matter to the reader, which looks each child up by name.
        /// </summary>
        public XElement GetCalibrationValuesElement()
        {
            var element = new XElement("CalibrationValues");
            element.Add(DeltaH.ToXElement("DeltaH"));
            element.Add(DeltaP.ToXElement("DeltaP"));
            element.Add(DeltaR.ToXElement("DeltaR"));
            element.Add(new XElement("Scale", Scale));
            element.Add(SigmaDeltaH.ToXElement("SigmaDeltaH"));
            element.Add(SigmaDeltaP.ToXElement("SigmaDeltaP"));
            element.Add(SigmaDeltaR.ToXElement("SigmaDeltaR"));
            element.Add(new XElement("SigmaScale", SigmaScale));
            return element;
        }

        public void ReadCalibrationValuesElement(XElement element)
        {
            // A null element changes nothing, so the current values stay as they are.
            if (element == null)
            {
                return;
            }

            // A missing angle child becomes Angle.Empty rather than failing, so partial or older
            // files still load.
            DeltaH = element.Element("DeltaH") != null ? new Angle(element.Element("DeltaH")) : Angle.Empty;
            DeltaP = element.Element("DeltaP") != null ? new Angle(element.Element("DeltaP")) : Angle.Empty;
            DeltaR = element.Element("DeltaR") != null ? new Angle(element.Element("DeltaR")) : Angle.Empty;
            // A missing Scale reads as 1.0, and a missing SigmaScale below also reads as 1.0
            // rather than 0.
            Scale = element.GetElementValue("Scale", 1.0);

            SigmaDeltaH = element.Element("SigmaDeltaH") != null ? new Angle(element.Element("SigmaDeltaH")) : Angle.Empty; ;
            SigmaDeltaP = element.Element("SigmaDeltaP") != null ? new Angle(element.Element("SigmaDeltaP")) : Angle.Empty; ;
            SigmaDeltaR = element.Element("SigmaDeltaR") != null ? new Angle(element.Element("SigmaDeltaR")) : Angle.Empty; ;
            SigmaScale = element.GetElementValue("SigmaScale", 1.0);
        }

        #endregion Serialization

        public bool Equals(UsblCalProcessingResults other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Doubles are compared exactly, so values that differ only by rounding after a round
            // trip count as unequal.
            return DeltaH.Equals(other.DeltaH)
                   && DeltaR.Equals(other.DeltaR)
                   && DeltaP.Equals(other.DeltaP)
                   && Scale.Equals(other.Scale)
                   && SigmaDeltaH.Equals(other.SigmaDeltaH)
                   && SigmaDeltaR.Equals(other.SigmaDeltaR)
                   && SigmaDeltaP.Equals(other.SigmaDeltaP)
                   && SigmaScale.Equals(other.SigmaScale);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact same runtime type, so a derived instance never equals a base
            // instance.
            if (obj.GetType() != GetType())
                return false;

            return Equals((UsblCalProcessingResults)obj);
        }
    }
}
