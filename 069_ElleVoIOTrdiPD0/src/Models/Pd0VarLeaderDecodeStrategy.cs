using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.TrdiPd0.Models
{
    /// <summary>
    /// Implementation of the <see cref="TRdiPd0DecodeStrategy"/> class for a TeledyneRdi ADCP
    /// output of a PD-0 file using the PD-0 Variable Leader DataSentence.
    /// </summary>
    public class Pd0VarLeaderDecodeStrategy : TRdiPd0DecodeStrategy
    {
        #region Public Constructors

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="parent">The parent or null if no parent.</param>
        public Pd0VarLeaderDecodeStrategy(IUniqueName parent)
            : base(parent, "Pd0 Variable Leader", typeof(VarLeaderDataSentence))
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
            // Only the base Latency element is written; this strategy has no extra state.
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
        /// Method to be called when a new PD0 Variable leader datasentence is received.
        /// </summary>
        /// <param name="sentence">The new datasentence.</param>
        public void NewVarLeaderDataSentence(DataSentence sentence)
        {
            // Called by Pd0DecodeStrategy.Decode with the variable leader of each ensemble. This
            // strategy never decodes bytes itself.
            NotifyNewDataSentence(sentence);
        }

        /// <summary>
        /// Not used.
        /// </summary>
        /// <param name="systemTime">The system time of the reception.</param>
        /// <param name="data">The encoded data..</param>
        /// <param name="length">The length of the message to decode.</param>
        /// <param name="numberOfCells">The number of cells in the message to decode.</param>
        /// <returns>True if decoded successfully.</returns>
        public override bool Decode(TimeSpan systemTime, byte[] data, int length, int numberOfCells)
        {
            // Variable leader sentences arrive only through NewVarLeaderDataSentence. This
            // overload ignores all of its arguments and always returns true.
            return true;
        }

        #endregion Public Methods
    }
}
