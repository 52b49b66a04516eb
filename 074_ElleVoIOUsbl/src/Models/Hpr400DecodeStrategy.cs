/*
 * Turns HPR 400 binary data into Hpr400DataSentence objects, interpreted as the configured
 * UsblData type (Raw by default), and sends each one through the base class processing. Both USBL
 * child data sources are created once in the constructor and kept for the object's lifetime.
 * Offsets are always used. The data type choice is saved to and loaded from XML.
 */
using System;
using System.Xml.Linq;
using ElleVo.Acoustics;
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;
using UsblDataSource = ElleVo.NavViewCore.Observations.UsblDataSource;

namespace ElleVo.IO.Usbl.Models
{
    public class Hpr400DecodeStrategy : UsblDecodeStrategy, IUsblDeviceOffsets
    {
        public UsblData.UsblDataTypes UseUsblDataType { get; set; }


        /// <summary>
        /// Unconditionally true, unlike strategies whose offset use depends on a setting.
        /// </summary>
        public override bool UsesOffsets => true;

        public Hpr400DecodeStrategy(IUniqueName parent, IBeaconService beaconService) : base(parent, "HPR 400",
            typeof(Hpr400DataSentence), beaconService)
        {
            UseUsblDataType = UsblData.UsblDataTypes.Raw;
            UsblDataSource = UsblDataSource.Create(Id, "USBL");
            DataSource.AddChild(UsblDataSource);
            RawUsblDataSource = UsblDataSource.Create(Id, "USBL-RAW", true);
            DataSource.AddChild(RawUsblDataSource);
        }

        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);
            xElement.Add(new XElement("UseUsblDataType", UseUsblDataType));
            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            try
            {
                base.FromXElement(xElement);
                // Raw is passed as the fallback for this element; any exception is traced and
                // leaves the previous setting in place.
                UseUsblDataType = xElement.GetElementValue("UseUsblDataType", UsblData.UsblDataTypes.Raw);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to load HPR 400 device configuration: {0}", e.Message));
            }
        }


        /// <summary>
        /// Null input is ignored; unlike Decode, this path does not call ProcessAdditionalData.
        /// </summary>
        public void AddHpr400(Hpr400DataSentence hpr400DataSentence)
        {
            if (hpr400DataSentence != null) ProcessUsblData(hpr400DataSentence);
        }

        /// <summary>
        /// Always returns true: every byte buffer is treated as an HPR 400 message, and both
        /// processing steps run in order.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] data)
        {
            var hpr400DataSentence = new Hpr400DataSentence(UseUsblDataType, systemTime,
                data) {Latency = ConfiguredLatency, Data = data};

            ProcessUsblData(hpr400DataSentence);
            ProcessAdditionalData(hpr400DataSentence);
            return true;
        }
    }
}
