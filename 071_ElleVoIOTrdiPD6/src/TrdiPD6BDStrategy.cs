using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.TrdiPD6
{
    /// <summary>
    /// Represents a strategy to decode BD data sentences sent from a TRDI PD6 DVL.
    /// </summary>
    public class TrdiPD6BDStrategy : TrdiPD6Strategy
    {
        // The data sources
        private readonly DataSource<DistanceObservation> eastDataSource;
        /// <summary>
        /// East, north, up and range each get their own child source so a consumer can subscribe to
        /// one axis alone.
        /// </summary>
        private readonly DataSource<DistanceObservation> northDataSource;
        private readonly DataSource<DistanceObservation> upDataSource;
        private readonly DataSource<DistanceObservation> rangeDataSource;

        /// <summary>
        /// Instantiates a new instance of the TrdiPD6BDStrategy class.
        /// </summary>
        /// <param name="parent">The parent of this new instance.</param>
        public TrdiPD6BDStrategy(IUniqueName parent)
            : base(parent, "BD", typeof(BDDataSentence))
        {
            // Children are added once here, so every later Decode publishes into the same four
            // sources.
            this.eastDataSource = DataSource.AddChild<DistanceObservation>("East", "East", null);
            this.northDataSource = DataSource.AddChild<DistanceObservation>("North", "North", null);
            this.upDataSource = DataSource.AddChild<DistanceObservation>("Up", "Up", null);
            this.rangeDataSource = DataSource.AddChild<DistanceObservation>("Range", "Range", null);
        }

        #region IPersistent Interface

        /// <summary>
        /// Returns the <see cref="XElement"/> for this instance.
        /// </summary>
        /// <param name="name">The name of the returned <see cref="XElement"/>.</param>
        /// <returns>The <see cref="XElement"/> for this instance.</returns>
        public override XElement ToXElement(XName name)
        {
            // BD keeps no settings beyond the base, so the element written is the base one
            // unchanged.
            XElement xElement = base.ToXElement(name);

            return xElement;
        }

        /// <summary>
        /// Configures this instance given the <see cref="XElement"/>.
        /// </summary>
        /// <param name="xElement">The <see cref="XElement"/> used to configure this instance.</param>
        public override void FromXElement(XElement xElement)
        {
            // Nothing extra is read back, matching ToXElement, which adds nothing.
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Decodes the split string in to a new instance of the DataSentence, appends the new
        /// instance to the specified list of data sentences, and returns true if the data
        /// was successfully decoded; otherwise, returns false.
        /// </summary>
        /// <param name="systemTime">The host system time when the data was received.</param>
        /// <param name="split">The data sentence space split in to a string array.</param>
        /// <param name="data">The raw, decoded data sentence bytes.</param>
        /// <returns>True if the data sentence is decoded; otherwise, false.</returns>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // create the new data sentence
            BDDataSentence dataSentence = new BDDataSentence(systemTime, split);
            // Latency is copied before any observation is built so that ActualSystemTime already
            // reflects it.
            dataSentence.Latency = this.Latency;
            dataSentence.Data = data;

            // populate the various data sources
            this.eastDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.East));
            this.northDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.North));
            this.upDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.Up));
            this.rangeDataSource.Publish(new DistanceObservation(dataSentence.ActualSystemTime, dataSentence.Range));

            // if there are observations
            if (dataSentence.Observations.Count > 0)
            {
                // Listeners of the whole sentence are told only when it carries observations, and
                // the method then reports success.
                NotifyNewDataSentence(dataSentence);
                return true;
            }

            // A sentence without observations is not announced and counts as a failed decode.
            return false;
        }

        #endregion
    }
}
