/*
 * Turns raw received bytes into published observations for a sub-bottom profiler. DecodeStrategy
 * holds the settings every decoder shares: a latency, and whether to timestamp by the message's
 * own time. It also saves the latency to XML. Bathy2000DecodeStrategy builds a tree of data
 * sources under its own DataSource when it is constructed. On each Decode call it parses one ASCII
 * sentence into a Bathy2000 and announces it. It then publishes depth, echo and status to the
 * dual- or single-frequency branch, depending on the sentence, and heave to its own node.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Observations = ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.SubBottom.Models
{
    /// <summary>
    /// The abstract base class for decode strategies.
    /// A decode strategy defines behaviors that can be plugged into a <see cref="SubBottom"/>, namely
    /// the decoding of data from a <see cref="IDataTransport"/>.
    /// 
    /// As opposed to the traditional strategy design pattern, the <see cref="DecodeStrategy"/> holds significant
    /// state. There are two main purposes for this:
    /// - Since a strategy may be changed at runtime, the driver will hold the state needed during the decode
    /// process and not lose that state when the strategy changes.
    /// - This Decode strategy may be a super type of different decoders supported by the driver.
    /// 
    /// </summary>
    public abstract class DecodeStrategy : DataSentenceStrategy
    {
        /// <summary>
        /// Decodes count bytes of data starting at offset, received at systemTime. The caller
        /// counts the sentence as decoded only when this returns true, and any exception is left
        /// for the caller to record.
        /// </summary>
        public abstract bool Decode(TimeSpan systemTime, byte[] data, int offset, int count);

        protected DecodeStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        {
            // Makes this strategy the configuration context of its own data source; SubBottom adds
            // the matching deactivation hook when the strategy is installed.
            DataSource.ViewConfigurationContext = () => this;
        }
        
        public override XElement ToXElement(XName name)
        {
            // The Type attribute holds the runtime class name, so a subclass that does not
            // override this writes its own name, for example Bathy2000DecodeStrategy.
            XElement result = new XElement(name,
                new XAttribute("Type", GetType().Name),
                new XAttribute("Version", "1.0"));
            // LINQ to XML writes the TimeSpan as an XML duration, such as PT0.5S for half a
            // second; only Latency is stored here, and UseMessageTime is not written.
            result.Add(new XElement("Latency", Latency));
            return result;
        }

        public override void FromXElement(XElement xElement)
        {
            // The explicit TimeSpan? conversion yields null when there is no Latency child, so the
            // current value is kept. A Latency child that is present but not a valid duration
            // throws a FormatException.
            Latency = (TimeSpan?) xElement.Element("Latency") ?? Latency;
        }

        /// <summary>
        /// Can be set only from inside this assembly, as the strategy view model does on Save; it
        /// is copied onto every decoded sentence.
        /// </summary>
        public TimeSpan Latency { get; internal set; }

        /// <summary>
        /// When true, observations are timed by the UTC time carried in the sentence, converted to
        /// system time; when false, they use the sentence's ActualSystemTime.
        /// </summary>
        public bool UseMessageTime { get; set; }
        /// <summary>
        /// Defaults to true; a subclass can override it to return false.
        /// </summary>
        public virtual bool RequiresChecksum()
        {
            return true;
        }
    }

    /// <summary>
    /// A Decode strategy for BATHY 2000 sentences.
    /// </summary>
    public class Bathy2000DecodeStrategy : DecodeStrategy
    {
        /// <summary>
        /// Depth, echo and status nodes exist once per frequency group, while heave sits directly
        /// under the root data source and is fed in both modes.
        /// </summary>
        private readonly DataSource<Observations.ElevationObservation> hfDepthDataSource;
        private readonly DataSource<Observations.DoubleObservation> hfEchoDataSource;
        private readonly DataSource<Observations.ElevationObservation> lfDepthDataSource;
        private readonly DataSource singleFrequencyDataSource;
        private readonly DataSource highFrequencyDataSource;
        private readonly DataSource lowFrequencyDataSource;
        private readonly DataSource<Observations.DoubleObservation> lfEchoDataSource;
        private readonly DataSource<Observations.DoubleObservation> sfEchoDataSource;
        private readonly DataSource<Observations.BooleanObservation> hfStatusDataSource;
        private readonly DataSource<Observations.BooleanObservation> lfStatusDataSource;
        private readonly DataSource<Observations.HeaveObservation> heaveDataSource;
        private readonly DataSource<Observations.ElevationObservation> sfDepthDataSource;
        private readonly DataSource<Observations.BooleanObservation> sfStatusDataSource;

        /// <summary>
        /// Builds the data-source tree: High, Low and Single Frequency group nodes under the
        /// strategy's DataSource, each holding an elevation, an echo-intensity and a status child,
        /// plus a Heave node directly under the root. The tree is fixed here, so Decode only
        /// publishes into nodes that already exist.
        /// </summary>
        public Bathy2000DecodeStrategy(IUniqueName parent) : base(parent, "BATHY 2000", typeof(Bathy2000))
        {
            highFrequencyDataSource = DataSource.AddChild("HighFrequency", "High Frequency");
            lowFrequencyDataSource = DataSource.AddChild("LowFrequency", "Low Frequency");
            singleFrequencyDataSource = DataSource.AddChild("SingleFrequency", "Single Frequency");


            hfDepthDataSource = highFrequencyDataSource.AddChild<Observations.ElevationObservation>("HighFreqElev", 
                "High Frequency Elevation");
            hfEchoDataSource = highFrequencyDataSource.AddChild<Observations.DoubleObservation>("HighFreqEchoIntensity",
                "High Frequency Echo Intensity");
            hfStatusDataSource = highFrequencyDataSource.AddChild<Observations.BooleanObservation>("HighFreqStatus",
                "High Frequency Status");

            lfDepthDataSource = lowFrequencyDataSource.AddChild<Observations.ElevationObservation>("LowFreqElev",
                "Low Frequency Elevation");
            lfEchoDataSource = lowFrequencyDataSource.AddChild<Observations.DoubleObservation>("LowFreqEchoIntensity",
                "Low Frequency Echo Intensity");
            lfStatusDataSource = lowFrequencyDataSource.AddChild<Observations.BooleanObservation>("LowFreqStatus",
                "Low Frequency Status");

            sfDepthDataSource = singleFrequencyDataSource.AddChild<Observations.ElevationObservation>("SingleFreqElev",
                "Single Frequency Elevation");
            sfEchoDataSource = singleFrequencyDataSource.AddChild<Observations.DoubleObservation>("SingleFreqEchoIntensity",
                "Single Frequency Echo Intensity");
            sfStatusDataSource = singleFrequencyDataSource.AddChild<Observations.BooleanObservation>("SingleFreqStatus",
                "Single Frequency Status");

            heaveDataSource = DataSource.AddChild<Observations.HeaveObservation>("Heave", "Heave");
        }
        /// <summary>
        /// Adds nothing to the base serialization, so only the type, version and latency are saved.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Treats the given byte range as exactly one sentence. An error thrown while building the
        /// Bathy2000 propagates to the caller; otherwise the method returns true.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] data, int offset, int count)
        {
            // The bytes are read as ASCII text, and the same raw range is also passed to
            // Bathy2000.
            String sentence = System.Text.Encoding.ASCII.GetString(data, offset, count);
            Bathy2000 ds = new Bathy2000(systemTime, data, offset, count, sentence);
            // Latency is copied onto the sentence before it is announced, so listeners of
            // NotifyNewDataSentence see it.
            ds.Latency = Latency;
            NotifyNewDataSentence(ds);
            // With UseMessageTime false, the observation time is the sentence's ActualSystemTime;
            // with it true, TimeController maps the sentence's UTC time to system time. Either
            // way, every observation from one sentence shares that one time.
            TimeSpan time = UseMessageTime ? Common.Time.TimeController.SystemFromUtc(ds.SentenceTime) : ds.ActualSystemTime;

            
            // PUBLISH DATA 
            if (ds.IsDualFrequency)
            {
                // Depth is passed through Inverse() before being wrapped as an elevation, and
                // invalid values are dropped rather than published.
                Observations.ElevationObservation highFreqDepth = new Observations.ElevationObservation(time, ds.HighFrequencyDepth.Inverse());
                if (highFreqDepth.Elevation.IsValid)
                    hfDepthDataSource.Publish(highFreqDepth);
                
                Observations.DoubleObservation highFreqEcho = new Observations.DoubleObservation(time, ds.HighFrequencyEchoStrength);
                // A NaN echo strength is not published.
                if (!double.IsNaN(highFreqEcho.Value))
                    hfEchoDataSource.Publish(highFreqEcho);
                
                Observations.ElevationObservation lowFreqDepth = new Observations.ElevationObservation(time, ds.LowFrequencyDepth.Inverse());
                if (lowFreqDepth.Elevation.IsValid)
                    lfDepthDataSource.Publish(lowFreqDepth);
                
                Observations.DoubleObservation lowFreqEcho = new Observations.DoubleObservation(time, ds.LowFrequencyEchoStrength);
                if (!double.IsNaN(lowFreqEcho.Value))
                    lfEchoDataSource.Publish(lowFreqEcho);

                // Both status flags are published unconditionally for every dual-frequency
                // sentence.
                hfStatusDataSource.Publish(new Observations.BooleanObservation(time, ds.HighFrequencyStatus));
                lfStatusDataSource.Publish(new Observations.BooleanObservation(time, ds.LowFrequencyStatus));
                
            }
            else
            {
                // In single-frequency mode the status is published first and unconditionally;
                // depth and echo then pass validity filters as in the dual branch.
                sfStatusDataSource.Publish(new Observations.BooleanObservation(time, ds.Status));

                Observations.ElevationObservation sfDepth = new Observations.ElevationObservation(time, ds.Depth.Inverse());
                if (sfDepth.Depth.IsValid)
                    sfDepthDataSource.Publish(sfDepth);
                
                Observations.DoubleObservation sfEcho = new Observations.DoubleObservation(time, ds.SingleFrequencyEchoStrength);
                if (!double.IsNaN(sfEcho.Value))
                    sfEchoDataSource.Publish(sfEcho);
            }
            
            
            // Heave is published in either mode when valid.
            Observations.HeaveObservation heave = new Observations.HeaveObservation(time, ds.Heave);
            if (heave.Heave.IsValid)
                heaveDataSource.Publish(heave);

            // Reaching this point means the sentence was built and published, so SubBottom counts
            // it as decoded.
            return true;
        }
    }
}
