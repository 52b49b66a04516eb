using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Tss.DataSentences;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Tss.Models
{
    /// <summary>
    /// Base for the remote motion decoders (BMT1, BMT2 and the custom remote motion line): each
    /// record is decoded with the configured body axes and heave sense, then the sentence and its
    /// observations are published.
    /// </summary>
    public abstract class RemoteMotionStrategy : TssStrategy
    {
        protected RemoteMotionStrategy(IUniqueName parent, string category, Type dataSentenceType) :
            base(parent, category, dataSentenceType)
        {
        }

        public BodyCoordinateSystem BodyCoordinateSystem { get; set; }

        public HeaveCoordinateSystem HeaveCoordinateSystem { get; set; }

        /// <summary>
        /// Builds the sentence from one record; throws for a record that is not of this type.
        /// </summary>
        protected abstract RemoteMotionDataSentence CreateDataSentence(TimeSpan systemTime, byte[] data);

        public override bool Decode(TimeSpan systemTime, byte[] data)
        {
            var dataSentence = CreateDataSentence(systemTime, data);
            dataSentence.Latency = Latency;
            dataSentence.Data = data;

            NotifyNewDataSentence(dataSentence);
            return true;
        }

        public override XElement ToXElement(XName name)
        {
            var xElement = base.ToXElement(name);
            xElement.Add(new XElement(nameof(BodyCoordinateSystem), BodyCoordinateSystem));
            xElement.Add(new XElement(nameof(HeaveCoordinateSystem), HeaveCoordinateSystem));
            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
            if (Enum.TryParse((string)xElement.Element(nameof(BodyCoordinateSystem)), out BodyCoordinateSystem body))
            {
                BodyCoordinateSystem = body;
            }
            if (Enum.TryParse((string)xElement.Element(nameof(HeaveCoordinateSystem)), out HeaveCoordinateSystem heave))
            {
                HeaveCoordinateSystem = heave;
            }
        }
    }
}
