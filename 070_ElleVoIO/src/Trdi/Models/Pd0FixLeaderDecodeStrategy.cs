/*
 * Turns an already decoded fixed-leader sentence into separate observation streams. The
 * constructor registers ten child data sources under the base DataSource, and
 * NewFixedLeaderDataSentence publishes one observation to each, all stamped with the sentence's
 * SystemTime. The up-facing flag and the frequency are worked out from AdcpConfiguration bits
 * rather than read from a field directly. Decode does not parse bytes, so values arrive only
 * through NewFixedLeaderDataSentence, and XML serialization defers entirely to the base class.
 */
using System;
using System.Linq;
using System.Text;
using ElleVo.NavViewCore.Observations;
using ElleVo.IO.Trdi;
using ElleVo.IO.Trdi.Models;
using ElleVo.Common.Interfaces;
using System.Xml.Linq;

namespace ElleVo.IO.Trdi.Models
{
    public class Pd0FixLeaderDecodeStrategy : TRdiDecodeStrategy
    {
        /// <summary>
        /// Hands the base a display name and the FixLeaderDataSentence type, then builds the
        /// children; DataSource must already exist once the base constructor returns, because every
        /// child is added to it here.
        /// </summary>
        public Pd0FixLeaderDecodeStrategy(IUniqueName parent)
            :base(parent, "Pd0 Fixed Leader", typeof(FixLeaderDataSentence))
        {

            // Each child is registered under a fixed name, and only DistanceToBin1Middle is given
            // a second string while the others pass null.
            isUpFacingDataSource = DataSource.AddChild<BooleanObservation>("IsUpFacing", (string)null, null);
            pingsPerEnsembleDataSource = DataSource.AddChild<IntegerObservation>("PingsPerEnsemble", (string)null, null);
            numBeamsDataSource = DataSource.AddChild<IntegerObservation>("NumBeams", (string)null, null);
            numBinsDataSource = DataSource.AddChild<IntegerObservation>("NumBins", (string)null, null);
            binSizeDataSource = DataSource.AddChild<DistanceObservation>("BinSize", (string)null, null);
            headingAlignmentDataSource = DataSource.AddChild<AngleObservation>("HeadingAlignment", (string)null, null);
            headingBiasDataSource = DataSource.AddChild<AngleObservation>("HeadingBias", (string)null, null);
            transmitLengthDataSource = DataSource.AddChild<DistanceObservation>("TransmitLength", (string)null, null);
            distanceToBin1MiddleDataSource = DataSource.AddChild<DistanceObservation>("DistanceToBin1Middle", "Distance to Middle of 1st Bin", null);
            frequencyDataSource = DataSource.AddChild<IntegerObservation>("Frequency", (string)null, null);

        }

        /// <summary>
        /// One data source per published field, created once in the constructor and reused for
        /// every sentence; being readonly, they cannot be replaced after construction.
        /// </summary>
        private readonly DataSource<BooleanObservation> isUpFacingDataSource;
        private readonly DataSource<IntegerObservation> pingsPerEnsembleDataSource;
        private readonly DataSource<IntegerObservation> numBeamsDataSource;
        private readonly DataSource<IntegerObservation> numBinsDataSource;
        private readonly DataSource<DistanceObservation> binSizeDataSource;
        private readonly DataSource<AngleObservation> headingAlignmentDataSource;
        private readonly DataSource<AngleObservation> headingBiasDataSource;
        private readonly DataSource<DistanceObservation> transmitLengthDataSource;
        private readonly DataSource<DistanceObservation> distanceToBin1MiddleDataSource;
        private readonly DataSource<IntegerObservation> frequencyDataSource;



        #region SerializationCode

        /// <summary>
        /// Serializes Decoder to XML. 
        /// </summary>
        /// <param name="name">Name to serialize.</param>
        /// <returns>XML element.</returns>
        public override XElement ToXElement(XName name)
        {
            // Writes nothing beyond the base state, because the child data sources are rebuilt by
            // the constructor rather than restored from XML.
            return base.ToXElement(name);
        }

        /// <summary>
        /// Initializes this node from XML.
        /// </summary>
        /// <param name="xElement">Element to initialize from.</param>
        public override void FromXElement(XElement xElement)
        {
            // Reads back only what the base wrote, matching ToXElement.
            base.FromXElement(xElement);
        }

        #endregion

        /// <summary>
        /// Passes a new <see cref="FixLeaderDataSentence"/> to this instance to be published.
        /// </summary>
        /// <param name="sentence">New <see cref="FixLeaderDataSentence"/>.</param>
        public void NewFixedLeaderDataSentence(FixLeaderDataSentence sentence)
        {
            // IsUpFacing is true whenever the UpFacingBeam bit (bit 28) is set in AdcpConfig,
            // whatever the other bits hold.
            isUpFacingDataSource.Publish(new BooleanObservation(sentence.SystemTime, sentence.AdcpConfig.HasFlag(AdcpConfiguration.UpFacingBeam)));
            pingsPerEnsembleDataSource.Publish(new IntegerObservation(sentence.SystemTime, sentence.PingsPerEnsemble));
            numBeamsDataSource.Publish(new IntegerObservation(sentence.SystemTime, sentence.NBeams));
            numBinsDataSource.Publish(new IntegerObservation(sentence.SystemTime, sentence.NBins));
            // BinLength, TransmitLength and DistanceToBin1Middle go straight into
            // DistanceObservation with no unit scaling here, so their units are whatever
            // FixLeaderDataSentence supplies.
            binSizeDataSource.Publish(new DistanceObservation(sentence.SystemTime, sentence.BinLength));
            headingAlignmentDataSource.Publish(new AngleObservation(sentence.SystemTime, sentence.HeadingAlignment));
            headingBiasDataSource.Publish(new AngleObservation(sentence.SystemTime, sentence.HeadingBias));
            transmitLengthDataSource.Publish(new DistanceObservation(sentence.SystemTime, sentence.TransmitLength));
            distanceToBin1MiddleDataSource.Publish(new DistanceObservation(sentence.SystemTime, sentence.DistanceToBin1Middle));

            // HasFlag is true only when every bit of the tested value is set, and the tests run in
            // this order, publishing only the first match. Example: AdcpConfig bits 0b010000 lack
            // bit 0, so Freq150Khz fails, Freq300Khz matches and 300 is published. A config that
            // holds none of the tested patterns reaches the else branch and publishes 75.
            if (sentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq150Khz))
            {
                frequencyDataSource.Publish(new IntegerObservation(sentence.SystemTime, 150));
            }
           else if (sentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq300Khz))
            {
                frequencyDataSource.Publish(new IntegerObservation(sentence.SystemTime, 300));
            }
            else if (sentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq600Khz))
            {
                frequencyDataSource.Publish(new IntegerObservation(sentence.SystemTime, 600));
            }
            else if (sentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq1200Khz))
            {
                frequencyDataSource.Publish(new IntegerObservation(sentence.SystemTime, 1200));
            }
            else if (sentence.AdcpConfig.HasFlag(AdcpConfiguration.Freq2400Khz))
            {
                frequencyDataSource.Publish(new IntegerObservation(sentence.SystemTime, 2400));
            }
            else
            {
                frequencyDataSource.Publish(new IntegerObservation(sentence.SystemTime, 75));
            }
            // Listeners on the sentence itself are notified last, after every field observation,
            // frequency included, has been published.
            NotifyNewDataSentence(sentence);

        }

        /// <summary>
        /// Reports success without reading the bytes or the time; field values reach this class
        /// through NewFixedLeaderDataSentence instead.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            return true;
        }
    }

}
