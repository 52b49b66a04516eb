using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Xml.Linq;
using ElleVo.IODevice;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.TotalStation
{
    /// <summary>
    /// Decodes comma-separated lever arm sentences; each sentence stands alone, so a new data
    /// sentence is created on every call.
    /// </summary>
    public class LeverArmDecodeStrategy : TotalStationDecodeStrategy
    {
        private LeverArmDataSentence currentDataSentence = null;

        /// <summary>
        /// Specific class constructor
        /// </summary>
        public LeverArmDecodeStrategy(IUniqueName parent) : base(parent, "Lever Arm", typeof(LeverArmDataSentence))
        {
        }

        #region IDeviceConfiguration

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// To an Xml representation
        /// </summary>
        /// <param name="name">The element name</param>
        /// <returns>The Xml element</returns>
        public override XElement ToXElement(XName name)
        {
            // No settings of its own beyond the base settings, unlike the instrument strategies.
            var element = base.ToXElement(name);

            return element;
        }

        /// <summary>
        /// From an Xml representation
        /// </summary>
        /// <param name="element">The Xml element</param>
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            base.FromXElement(element);
        }

        #endregion

        /// <summary>
        /// Gets the characters used to split the data stream
        /// </summary>
        public override char[] SplitChars => new char[] { ',' };

        /// <summary>
        /// Decodes Lever Arm sentence fields
        /// </summary>
        /// <param name="systemTime">The system time at which the sentence was decoded</param>
        /// <param name="split">The data sentence</param>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // Latency is copied from the strategy so published observations can allow for the
            // device delay.
            currentDataSentence = new LeverArmDataSentence(systemTime) { Latency = this.Latency };

            if (currentDataSentence != null && currentDataSentence.Decode(split))
            {
                totalStationObsDataSource.Publish(currentDataSentence.GetTotalStationObservation());
                leverArmDataSource.Publish(currentDataSentence.GetLeverArmObservation());

                this.NotifyNewDataSentence(currentDataSentence);

                // The reference is dropped once published, so a sentence is never published twice.
                currentDataSentence = null;

                return true;
            }

            return false;
        }
    }
}
