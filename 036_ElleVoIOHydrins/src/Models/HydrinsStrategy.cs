/*
 * Holds the XML settings shared by the Hydrins read strategies and chooses an element name for
 * each concrete strategy type. The static ToXElement picks the name from the runtime type and then
 * calls the virtual instance ToXElement. That method writes a Version attribute plus
 * UseSentenceTime and Latency children, and FromXElement reads those two children back.
 * NmeaHydrinsStrategy adds an abstract Decode step for text sentences that arrive already split
 * into fields.
 */
using System;
using System.Xml.Linq;

using ElleVo.Common.Interfaces;
using ElleVo.IO.Hydrins.StdBin;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.Hydrins.Models
{
    public abstract class HydrinsStrategy : DataSentenceStrategy
    {
        /// <summary>
        /// The type tests run in order and the first match wins, so a subclass of one of these four
        /// types gets that type's name. Any other HydrinsStrategy yields null, so callers must
        /// handle a null element.
        /// </summary>
        public static XElement ToXElement(HydrinsStrategy strategy)
        {
            if (strategy is TahStrategy)
            {
                return strategy.ToXElement("TAH");
            }

            if (strategy is SubmergenceBStrategy)
            {
                return strategy.ToXElement("SubB");
            }

            if (strategy is StdBinStrategy)
            {
                return strategy.ToXElement("StdBin");
            }
            if (strategy is TmsCcvImbatStrategy)
            {
                return strategy.ToXElement("TmsCcvImbat");
            }
            return null;
        }

        #region IDataReadStrategy Members

        public TimeSpan Latency { get; internal set; }
        public bool UseSentenceTime { get; set; }

        #endregion

        protected HydrinsStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        {
        }

        #region IDataReadStrategy Members

        /// <summary>
        /// Subclasses that override this are expected to call it first and then add their own
        /// children to the element it returns.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var ret = new XElement(name, new XAttribute("Version", "1.0"));
            ret.Add(new XElement("UseSentenceTime", UseSentenceTime));
            ret.Add(new XElement("Latency", Latency));
            return ret;
        }

        /// <summary>
        /// A missing UseSentenceTime element reads as false, while a missing Latency element leaves
        /// the current Latency unchanged.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            UseSentenceTime = ((bool?) xElement.Element("UseSentenceTime")).GetValueOrDefault();
            Latency = (TimeSpan?) xElement.Element("Latency") ?? Latency;
        }

        #endregion
    }

    public abstract class NmeaHydrinsStrategy : HydrinsStrategy, IAsciiSplitDecodeDataSentence
    {
        protected NmeaHydrinsStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        {
        }

        #region IAsciiSpiltDatasentence Members

        /// <summary>
        /// Implemented by each text-sentence strategy; the result tells the caller whether decoding
        /// succeeded.
        /// </summary>
        public abstract bool Decode(TimeSpan systemTime, string[] split, byte[] data);

        #endregion
    }
}
