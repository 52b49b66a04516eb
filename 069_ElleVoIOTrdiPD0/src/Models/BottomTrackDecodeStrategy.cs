using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.TrdiPd0.Models
{
    /// <summary>
    /// Implementation of the <see cref="TRdiPd0DecodeStrategy"/> class for a TeledyneRdi ADCP
    /// output of a PD-0 file using the Bottom Track DataSentence.
    /// </summary>
    public class BottomTrackDecodeStrategy : TRdiPd0DecodeStrategy
    {
        #region Public Constructors

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="parent">The parent or null if no parent.</param>
        public BottomTrackDecodeStrategy(IUniqueName parent)
            : base(parent, "BottomTrack", typeof(BottomTrackDataSentence))
        { }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Returns the element of this object for serialization.
        /// </summary>
        /// <param name="name">The name to call this element.</param>
        /// <returns>The element.</returns>
        public override XElement ToXElement(XName name)
        {
            // Only the base Latency element is written; this strategy adds no state of its own.
            return base.ToXElement(name);
        }

        /// <summary>
        /// Sets the state of the instance given an xml element.
        /// </summary>
        /// <param name="xElement">The element containing the state.</param>
        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Method to be called when a new bottom track datasentence is received.
        /// </summary>
        /// <param name="sentence">The new datasentence.</param>
        public void NewBottomTrackDataSentence(DataSentence sentence)
        {
            // Called by Pd0DecodeStrategy.Decode with the bottom track sub-sentence of each
            // ensemble. This strategy never decodes bytes itself; it only forwards to its
            // subscribers.
            NotifyNewDataSentence(sentence);
        }

        #endregion Public Methods
    }
}
