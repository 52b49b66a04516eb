/*
 * Recognises LBL sentences by their leading tag and gathers them into one shared LblObsSet. Decode
 * reads the bytes as ASCII and switches on the text before the first comma. It decodes beacon and
 * observation messages, adds each message to the set, and notifies subscribers with the whole set
 * rather than with the single message.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Text;
using System.Xml.Linq;

namespace ElleVo.IO.Lodestar.Models
{

    public class LblDataSetDataSentenceStrategy : DataSentenceStrategy, IDecodeDataSentence
    {
            public LblDataSetDataSentenceStrategy(IUniqueName parent)
                : base(parent, "Lbl Data", typeof(LblObsSet))
            {

            // The set is created once here and reused, so every notification passes the same
            // growing object.
            this.LblObsSet = new LblObsSet();
            }

        /// <summary>
        /// Only a Version attribute is written, and FromXElement below reads nothing back, so no
        /// settings survive a save and load.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var xElement = new XElement(name, new XAttribute("Version", "1.0"));

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
        }


        public LblObsSet LblObsSet { get; set; }

        /// <summary>
        /// Forwards to LblObsSet.Add, which files messages by beacon address under its lock.
        /// </summary>
        public void Add(DataSentence dataSentence)
        {
            this.LblObsSet.Add(dataSentence);
        }
        /// <param name="systemTime"> timespan representing received time</param>
        public bool Decode(TimeSpan systemTime, byte[] data)
        {
            string sentence = Encoding.ASCII.GetString(data, 0, data.Length);
            // Input without a leading "$" or without any comma goes straight to the final return
            // false.
            if (sentence.StartsWith("$"))
            {
                string[] words = sentence.Split(',');
                if (words.Length > 1)
                {
                    switch (words[0])
                    {
                        case "$PSONBCN":
                            var bcnMsg = new PSonBcn
                            {
                                Data = data
                            };

                            bcnMsg.DecodeMessage(data, systemTime);
                            this.LblObsSet.Add(bcnMsg);
                            NotifyNewDataSentence(this.LblObsSet); ;
                            return true;
                        case "$PSONLVR":
                            // The LVR message keeps its raw bytes but is not decoded, and
                            // LblObsSet.Add stores only beacon, observation and status messages.
                            var lvrMsg = new PSonLvr
                            {
                                Data = data
                            };
                            this.LblObsSet.Add(lvrMsg);
                            NotifyNewDataSentence(this.LblObsSet);
                            return true;
                        case "$PSONLOBS":
                            var obsMsg = new PSonLobs
                            {
                                Data = data
                            };
                            obsMsg.DecodeMessage(data, systemTime);
                            this.LblObsSet.Add(obsMsg);
                            NotifyNewDataSentence(this.LblObsSet); ;
                            break;
                    }
                }
            }

            // Reached for input that does not start with "$", input with no comma, and any tag not
            // listed in the switch.
            return false;
        }
    }


}
