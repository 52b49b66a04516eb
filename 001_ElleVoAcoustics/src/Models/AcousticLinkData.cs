/*
 * Holds one reading from an acoustic transceiver link: a target address, a kind code and
 * link-quality numbers such as detection element, cross-correlation, signal-to-noise, amplitude,
 * interference and error-correction values. It can be built three ways: from a timestamp and a
 * list of text fields, from an XML element through Create, or as a copy of another reading.
 * ToXElement writes the same attribute names that the XML constructor reads, so a written element
 * can be turned back into an object with Create.
 */
using ElleVo.Common.Extensions;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Represents the data received from an Acoustic Transceiver
    /// </summary>
    public class AcousticLinkData : IEquatable<AcousticLinkData>
    {
        #region Public Properties

        /// <summary>
        /// Returns null for a null element and also whenever reading it throws, for example on a
        /// malformed Guid or a missing UtcTimeStamp attribute, so callers check for null instead of
        /// catching exceptions.
        /// </summary>
        public static AcousticLinkData Create(XElement element)
        {
            if (element is null)
                return null;

            try
            {
                return new AcousticLinkData(element);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Each field is tested against the prefixes in the order below and the first match wins,
        /// so a field sets at most one property; a field matching none is ignored, and a later
        /// field for the same property overwrites an earlier one. The text after the prefix goes
        /// through int.Parse, so a non-numeric suffix throws out of this constructor. Example:
        /// fields "ID5" and "SNR12" give Id 5 and SignalToNoise 12.
        /// </summary>
        public AcousticLinkData(DateTime utcTimeStamp, ParameterList parameterList)
        {
            UtcTimeStamp = utcTimeStamp;

            // The address is the text after the last colon of the first field, or the whole field
            // if it has no colon, e.g. "X:42" gives "42"; First throws on an empty list. The first
            // field is still checked again by the loop below.
            Address = parameterList.First().Field.Split(':').Last();

            foreach (var parameter in parameterList)
            {
                if (parameter.Field.StartsWith("ID"))
                {
                    Id = int.Parse(parameter.Field.Substring(2));
                }
                else if (parameter.Field.Equals("CIS"))
                {
                    // CIS, IIS and HPR set the fixed codes 1, 2 and 3 that IsCis, IsIis and IsHpr
                    // test.
                    Id = 1;
                }
                else if (parameter.Field.Equals("IIS"))
                {
                    Id = 2;
                }
                else if (parameter.Field.Equals("HPR"))
                {
                    Id = 3;
                }
                else if (parameter.Field.StartsWith("EL"))
                {
                    DetectionElement = int.Parse(parameter.Field.Substring(2));
                }
                else if (parameter.Field.StartsWith("XC"))
                {
                    CrossCorrelation = int.Parse(parameter.Field.Substring(2));
                }
                else if (parameter.Field.StartsWith("SNR"))
                {
                    SignalToNoise = int.Parse(parameter.Field.Substring(3));
                }
                else if (parameter.Field.StartsWith("DBV"))
                {
                    Amplitude = int.Parse(parameter.Field.Substring(3));
                }
                else if (parameter.Field.StartsWith("CRP"))  // CRP  = value + ; + confidence percentage
                {
                    // Only the part before the first semicolon is parsed, so "CRP87;95" gives 87
                    // and the text after the semicolon is dropped.
                    string[] subValues = parameter.Field.Split(';');
                    TelemetrySyncConfidence = int.Parse(subValues[0].Substring(3));
                }
                else if (parameter.Field.StartsWith("IFL"))
                {
                    InterferenceLevel = int.Parse(parameter.Field.Substring(3));
                }
                else if (parameter.Field.StartsWith("FEC"))
                {
                    ForwardErrorCorrection = int.Parse(parameter.Field.Substring(3));
                }
            }
        }

        /// <summary>
        /// Copies the address and every value that Equals compares, so the copy equals the
        /// original; the timestamp, the two Guids and AtName keep their defaults.
        /// </summary>
        public AcousticLinkData(AcousticLinkData other)
        {
            Address = other.Address;
            Id = other.Id;
            DetectionElement = other.DetectionElement;
            CrossCorrelation = other.CrossCorrelation;
            SignalToNoise = other.SignalToNoise;
            Amplitude = other.Amplitude;
            TelemetrySyncConfidence = other.TelemetrySyncConfidence;
            InterferenceLevel = other.InterferenceLevel;
            ForwardErrorCorrection = other.ForwardErrorCorrection;
        }

        /// <summary>
        /// DataSetId and AtElementId are parsed only when their attributes are present and stay
        /// Guid.Empty otherwise; Guid.Parse throws on a malformed value, which Create turns into
        /// null.
        /// </summary>
        private AcousticLinkData(XElement element)
        {
            if (element.Attribute("DataSetId") != null)
            {
                string dataSetIdString = element.GetAttributeValue<string>("DataSetId");
                DataSetId = Guid.Parse(dataSetIdString);
            }
           
            // The explicit DateTime conversion throws when the attribute is missing, so
            // UtcTimeStamp is required.
            UtcTimeStamp = (DateTime)element.Attribute("UtcTimeStamp");
            AtName = element.GetAttributeValue("AtName", string.Empty);
            Address = element.GetAttributeValue<string>("Address");

            if (element.Attribute("AtElementId") != null)
            {
                string AtElementIdString = element.GetAttributeValue<string>("AtElementId");
                AtElementId = Guid.Parse(AtElementIdString);
            }

            Id = element.GetAttributeValue<int>("Id");
            DetectionElement = element.GetAttributeValue<int>("DetectionElement");
            // Only InterferenceLevel and AtName pass an explicit fallback value for a missing
            // attribute.
            InterferenceLevel = element.GetAttributeValue<int>("InterferenceLevel", 0);
            CrossCorrelation = element.GetAttributeValue<int>("CrossCorrelation");
            SignalToNoise = element.GetAttributeValue<int>("SignalToNoise");
            Amplitude = element.GetAttributeValue<int>("Amplitude");
            TelemetrySyncConfidence = element.GetAttributeValue<int>("TelemetrySyncConfidence");
            ForwardErrorCorrection = element.GetAttributeValue<int>("ForwardErrorCorrection");
        }

        /// <summary>
        /// Both Guids are always written, as Guid.Empty when unset, and AtName is appended last
        /// only when it is not null.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
           new XAttribute("DataSetId", DataSetId),
           new XAttribute("AtElementId", AtElementId),
           new XAttribute("Address", Address),
           new XAttribute("UtcTimeStamp", UtcTimeStamp),
           new XAttribute("Id", Id),
           new XAttribute("InterferenceLevel", InterferenceLevel),
           new XAttribute("DetectionElement", DetectionElement),
           new XAttribute("CrossCorrelation", CrossCorrelation),
           new XAttribute("SignalToNoise", SignalToNoise),
           new XAttribute("Amplitude", Amplitude),
           new XAttribute("TelemetrySyncConfidence", TelemetrySyncConfidence),
           new XAttribute("ForwardErrorCorrection", ForwardErrorCorrection));
               
            if (AtName != null)
                element.Add(new XAttribute("AtName", AtName));

            return element;
        }

        public Guid DataSetId { get; set; }
        public Guid AtElementId { get; set; }
        public string AtName { get; set; }
        public string Address { get; set; }
        public DateTime UtcTimeStamp { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Id 0 is the value left when the parameter-list constructor met no ID, CIS, IIS or HPR
        /// field.
        /// </summary>
        public bool IsHeaderPulse => (Id == 0);
        public bool IsCis => (Id == 1);
        public bool IsIis => (Id == 2);
        public bool IsHpr => (Id == 3);
        public int DetectionElement { get; set; }
        public int CrossCorrelation { get; set; }
        public int SignalToNoise { get; set; }
        public int Amplitude { get; set; }
        public int TelemetrySyncConfidence { get; set; }
        public int InterferenceLevel { get; set; }
        public int ForwardErrorCorrection { get; set; }
        #endregion
        #region Public IEquatable<AcousticLinkData> members

        /// <summary>
        /// Equality compares address and link-quality values only; timestamp and identifiers are
        /// ignored. A null argument gives false. GetHashCode is not overridden to match this.
        /// </summary>
        public bool Equals(AcousticLinkData other)
        {
            return (other != null
                   && Address == other.Address
                   && Id == other.Id
                   && DetectionElement == other.DetectionElement
                   && CrossCorrelation == other.CrossCorrelation
                   && SignalToNoise == other.SignalToNoise
                   && Amplitude == other.Amplitude
                   && TelemetrySyncConfidence == other.TelemetrySyncConfidence
                   && InterferenceLevel == other.InterferenceLevel
                   && ForwardErrorCorrection == other.ForwardErrorCorrection);
        }

        #endregion
    }


}
