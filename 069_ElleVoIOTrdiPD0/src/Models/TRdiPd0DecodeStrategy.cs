using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.TrdiPd0.Models
{
    /// <summary>
    /// Implementation of the <see cref="DataSentenceStrategy"/> class for a TeledyneRdi ADCP
    /// output of a PD-0 file.
    /// </summary>
    public abstract class TRdiPd0DecodeStrategy : DataSentenceStrategy, IDecodeDataSentence
    {
        #region Protected Constructors

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="parent">The parent or null if no parent.</param>
        /// <param name="category">The device category.</param>
        /// <param name="dataSentenceType">The type of data sentence used by this device.</param>
        protected TRdiPd0DecodeStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        { }

        #endregion Protected Constructors

        #region Public Methods

        /// <summary>
        /// Returns the element of this object for serialization.
        /// </summary>
        /// <param name="name">The name to call this element.</param>
        /// <returns>The element.</returns>
        public override XElement ToXElement(XName name)
        {
            // Type holds the runtime class name, so each subclass writes its own name. Version is
            // fixed at "1.0".
            var root = new XElement(name,
                new XAttribute("Type", GetType().Name),
                new XAttribute("Version", "1.0"));

            // LINQ to XML writes the TimeSpan as an xs:duration, so half a second becomes
            // "PT0.5S".
            root.Add(new XElement("Latency", Latency));

            return root;
        }

        /// <summary>
        /// Sets the state of the instance given an xml element.
        /// </summary>
        /// <param name="xElement">The element containing the state.</param>
        public override void FromXElement(XElement xElement)
        {
            // A missing Latency element casts to null and keeps the current value. Text that is
            // not a valid duration throws FormatException.
            var xLatency = (TimeSpan?)xElement.Element("Latency");
            Latency = xLatency == null ? Latency : xLatency.Value;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Gets the latency to use in adjusting timestamps from received datasentences.
        /// </summary>
        public TimeSpan Latency { get; internal set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Decodes a byte array for this datasentence.  This version is for a whole PD0 message.
        /// </summary>
        /// <param name="systemTime">The system time of the reception.</param>
        /// <param name="data">The byte array with the content to decode.</param>
        /// <returns>True if decoding was successful.  Otherwise false.</returns>
        public virtual bool Decode(TimeSpan systemTime, byte[] data)
        {
            // Returns false unless a subclass overrides it, so a strategy that overrides neither
            // overload reports every decode as failed.
            return false;
        }

        /// <summary>
        /// Decodes a byte array for this datasentence.  This version is for a specfief number of bytes
        /// in the array and a specific number of cells.
        /// </summary>
        /// <param name="systemTime">The system time of the reception.</param>
        /// <param name="data">The byte array with the content to decode.</param>
        /// <param name="length">The number of bytes in the byte array.</param>
        /// <param name="numberOfCells">The number of bin cells.</param>
        /// <returns>True if decoding was successful.  Otherwise false.</returns>
        public virtual bool Decode(TimeSpan systemTime, byte[] data, int length, int numberOfCells)
        {
            // Returns false unless overridden; several subclasses override this to return true
            // without decoding.
            return false;
        }

        #endregion Public Methods
    }
}
