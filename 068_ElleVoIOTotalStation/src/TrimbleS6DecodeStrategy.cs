/*
 * Decodes Trimble S6 output, where one measurement arrives as a group of lines, each split at '='.
 * A line recognised as an initial message starts a new data sentence. Each line, including that
 * one, is fed to the current sentence with the configured angle and distance units. When the group
 * is complete, the total station and lever arm observations are published, listeners are notified,
 * and the sentence is dropped.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.TotalStation
{
    public class TrimbleS6DecodeStrategy : TotalStationDecodeStrategy
    {
        private TrimbleS6TotalStationDataSentence currentDataSentence;

        public TrimbleS6DecodeStrategy(IUniqueName parent)
          : base(parent, "Trimble S6", typeof(TrimbleS6TotalStationDataSentence))
        {
            // Decimal degrees and metres until FromXElement loads saved units.
            TotalStationConfiguration = new TotalStationConfiguration(Common.Units.AngleUoMCode.DegreesDecimal, Common.Units.LengthUnit.Meter);
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);
            // The units are nested in a child also named "TrimbleS6", inside the strategy element
            // that TotalStation already names "TrimbleS6".
            element.Add(TotalStationConfiguration.ToXElement("TrimbleS6"));
            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            var totalStationConfig = element.Element("TrimbleS6");

            if (totalStationConfig != null)
                TotalStationConfiguration.FromXElement(totalStationConfig);

            base.FromXElement(element);
        }

        public override char[] SplitChars
        {
            // A new array is returned on each access.
            get { return new[] { '=' }; }
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            if (TrimbleS6TotalStationDataSentence.IsInitialMessage(split))
            {
                // A group still incomplete when the next one starts is notified but its
                // observations are not published; it is then replaced.
                if (currentDataSentence != null && !currentDataSentence.MessageGroupDecodeIsComplete)
                {
                    NotifyNewDataSentence(currentDataSentence);
                }
                currentDataSentence = new TrimbleS6TotalStationDataSentence(systemTime) { Latency = Latency };
            }
            // Lines arriving before any initial message find no current sentence and return false,
            // so they are not counted.
            if (currentDataSentence != null && currentDataSentence.Decode(split, data, TotalStationConfiguration.AngleUoMCode, TotalStationConfiguration.DistanceUnit))
            {
                if (currentDataSentence.MessageGroupDecodeIsComplete)
                {
                    totalStationObsDataSource.Publish(currentDataSentence.GetTotalStationObservation());
                    leverArmDataSource.Publish(currentDataSentence.GetLeverArmObservation());
                    NotifyNewDataSentence(currentDataSentence);
                    // Cleared so the next group must begin with an initial message.
                    currentDataSentence = null;
                }
                // True is returned for every accepted line, not only when the group completes, so
                // DecodeStatus.Sentences counts lines.
                return true;
            }
            return false;
        }
    }
}
