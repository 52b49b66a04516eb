/*
 * Base class for version-specific pipelay decoders. Each subclass recognises its own header
 * through ThisIsMe, turns a raw message into a sentence in Decode, and reports its Version. A
 * shared Config is set through UpdateConfig, and subclasses read it during Decode. ConfigChanged
 * fires only through NotifyConfigChanged, and the XML methods neither read nor write any settings.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.IO.PipelayInput.Models;
using ElleVo.IO.PipelayInput.ViewModels;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.PipelayInput.Models
{
    public abstract class PipelayInputDecodeStrategy : DataSentenceStrategy
    {
        public event EventHandler<EventArgs> ConfigChanged;

        #region Properties
        public PipelayInputConfig Config { get; private set; }

        #endregion Properties

        #region ctor
        protected PipelayInputDecodeStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {

        }
        #endregion ctor

        #region Methods

        /// <summary>
        /// Replaces the config without raising ConfigChanged; callers that need listeners informed
        /// must call NotifyConfigChanged afterwards.
        /// </summary>
        public void UpdateConfig(PipelayInputConfig config)
        {
            Config = config;
        }

        public abstract bool Decode(TimeSpan systemTime, byte[] data, string message);
        public abstract PipelayInputConfigVersion Version { get; }

        public abstract bool ThisIsMe(string input);
        /// <summary>
        /// The element is ignored, so nothing is restored from XML.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {

        }

        public override XElement ToXElement(XName name)
        {
            // Writes an empty element carrying only the given name.
            var xElement = new XElement(name);
            return xElement;
        }

        public void NotifyConfigChanged()
        {
            try
            {
                // An exception from any handler is swallowed, and handlers later in the invocation
                // list are not run once one throws.
                ConfigChanged?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
                // ignored
            }
        }
        #endregion Methods
    }
}
