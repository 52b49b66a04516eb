/*
 * Turns comma-separated ASCII lines from a serial device into observation data sentences. A
 * MEF-exported factory builds the device, whose constructor sets up a serial channel with
 * newline-delimited ASCII transport and one decoding strategy per two-letter sentence category.
 * Each received line is trimmed, split on commas and routed by its first field to the first
 * strategy whose code that field contains; the strategy builds a typed data sentence and publishes
 * it when it holds observations. Strategy property setters keep the device's DataSource tree in
 * step, and only the BI and BS strategies are saved to or restored from configuration XML.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO;
using ElleVo.IO.TrdiPD6.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace ElleVo.IO.TrdiPD6
{
    /// <summary>
    /// MEF discovers this factory through the IDeviceFactory export, and the metadata ties it to
    /// the TrdiPD6 device type under the key "TrdiPD6".
    /// </summary>
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(TrdiPD6), "TrdiPD6")]
    public class TrdiPD6Factory : IDeviceFactory
    {
        /// <summary>
        /// Every call builds a new, independent device with the given id; nothing is cached or
        /// shared between calls.
        /// </summary>
        public IODevice.Device CreateDevice(Guid id)
        {
            return new TrdiPD6(id);
        }
    }

    public class TrdiPD6 : IODevice.Device
    {
        public TrdiPD6(Guid id)
            : base(id)
        {
            Name = "TrdiPD6";

            // The IO strategy's id is derived from the device id and the text "IO". The device
            // name is passed as a delegate, so a later rename is read when the delegate runs. The
            // transport is given '\n' as its delimiter, which matches the trailing CR/LF trimming
            // in HandleReceivedDeviceData.
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name, () => new SerialIOChannel(), io => new AsciiDataTransport(io.StreamResource, '\n'), RawFileFormat.Ascii);

            // Each assignment goes through its property setter, which links the strategy's
            // DataSource under the device's DataSource; the WI setter also requires biStrategy to
            // be non-null at that moment before it links anything.
            SaStrategy = new TrdiPD6SAStrategy(this);
            TsStrategy = new TrdiPD6TSStrategy(this);
            BiStrategy = new TrdiPD6BIStrategy(this);
            BsStrategy = new TrdiPD6BSStrategy(this);
            BeStrategy = new TrdiPD6BEStrategy(this);
            BdStrategy = new TrdiPD6BDStrategy(this);
            WiStrategy = new TrdiPD6WIStrategy(this);
            WsStrategy = new TrdiPD6WSStrategy(this);
            WeStrategy = new TrdiPD6WEStrategy(this);
            WdStrategy = new TrdiPD6WDStrategy(this);
        }

        /// <summary>
        /// Writes a Version attribute and then one child element each for BI and BS, named
        /// "BiStrategy" and "BsStrategy". Latency and corrections of the other eight strategies are
        /// not written. A null strategy is skipped, so its element is simply absent.
        /// </summary>
        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));

            if (BiStrategy != null)
            {
                config.Add(BiStrategy.ToXElement("BiStrategy"));
            }

            if (BsStrategy != null)
            {
                config.Add(BsStrategy.ToXElement("BsStrategy"));
            }

            return config;
        }

        /// <summary>
        /// A null config returns at once and leaves every strategy's current settings untouched. A
        /// missing child element yields null from Element, and the strategies' FromXElement returns
        /// early on null, so an absent BI or BS section keeps its current values.
        /// </summary>
        public override void ConfigFromXElement(XElement config)
        {
            if (config == null)
            {
                return;
            }

            BiStrategy.FromXElement(config.Element("BiStrategy"));
            BsStrategy.FromXElement(config.Element("BsStrategy"));
        }

        /// <summary>
        /// Outer try/catch discards any failure outside the decode step without recording it. The
        /// inner one reports decode failures to DecodeStatus, so one bad line never stops later
        /// lines from being handled.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                // GetString returns an empty string rather than null for an empty buffer; that
                // case is logged as a decode error and the line is dropped.
                var packet = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
                if (packet == null || packet == string.Empty)
                {
                    DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime), Name + " - Non- PD6 message detected", e.ToString());
                    return;
                }

                // Strips any run of trailing CR and LF characters, so "…,12\r\n" becomes "…,12"
                // and the last field carries no line ending.
                packet = packet.TrimEnd(new[] { '\r', '\n' });

                var split = packet.Split(new[] { ',' });

                // A first field shorter than three characters is dropped without recording an
                // error; for example "BI" (length 2) is ignored, while ":BI" (length 3) goes on to
                // routing.
                if (split.Length == 0 || split[0].Length < 3)
                {
                    return;
                }

                try
                {
                    // Routing uses substring tests in a fixed order, so the first matching code
                    // wins, and a strategy that is null is skipped, letting the next code be
                    // tested. Changing the order changes which strategy gets a first field that
                    // contains two codes.
                    IAsciiSplitDecodeDataSentence decodeDataSentence = null;
                    if (SaStrategy != null && split[0].Contains("SA"))
                    {
                        decodeDataSentence = SaStrategy;
                    }
                    else if (TsStrategy != null && split[0].Contains("TS"))
                    {
                        decodeDataSentence = TsStrategy;
                    }
                    else if (WiStrategy != null && split[0].Contains("WI"))
                    {
                        decodeDataSentence = WiStrategy;
                    }
                    else if (WsStrategy != null && split[0].Contains("WS"))
                    {
                        decodeDataSentence = WsStrategy;
                    }
                    else if (WeStrategy != null && split[0].Contains("WE"))
                    {
                        decodeDataSentence = WeStrategy;
                    }
                    else if (WdStrategy != null && split[0].Contains("WD"))
                    {
                        decodeDataSentence = WdStrategy;
                    }
                    else if (BiStrategy != null && split[0].Contains("BI"))
                    {
                        decodeDataSentence = BiStrategy;
                    }
                    else if (BsStrategy != null && split[0].Contains("BS"))
                    {
                        decodeDataSentence = BsStrategy;
                    }
                    else if (BeStrategy != null && split[0].Contains("BE"))
                    {
                        decodeDataSentence = BeStrategy;
                    }
                    else if (BdStrategy != null && split[0].Contains("BD"))
                    {
                        decodeDataSentence = BdStrategy;
                    }

                    // Decode returns true only when it published a sentence, so Sentences counts
                    // published sentences and PetTheDog is called only on success; an unmatched
                    // line or one with no observations changes neither.
                    if (decodeDataSentence != null && decodeDataSentence.Decode(e.SysTime, split, e.Data))
                    {
                        DecodeStatus.Sentences++;
                        DecodeStatus.PetTheDog();
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is recorded with the device name as prefix and the UTC
                    // time of the line; no extra detail is passed.
                    DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(e.SysTime), Name + " - " + ex.Message, null);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Each strategy setter follows the same rule: assigning the same instance does nothing,
        /// while assigning a different one (or null) removes the old strategy's DataSource from the
        /// tree and disposes it. The device owns its strategies, so a replaced instance must not be
        /// reused.
        /// </summary>
        TrdiPD6SAStrategy saStrategy;
        internal TrdiPD6SAStrategy SaStrategy
        {
            get { return saStrategy; }
            set
            {
                if (saStrategy != value)
                {
                    if (saStrategy != null)
                    {
                        DataSource.RemoveChild(saStrategy.DataSource);
                        saStrategy.Dispose();
                    }
                    saStrategy = value;
                    if (saStrategy != null)
                    {
                        DataSource.AddChild(saStrategy.DataSource);
                    }
                }
            }
        }

        TrdiPD6TSStrategy tsStrategy;
        internal TrdiPD6TSStrategy TsStrategy
        {
            get { return tsStrategy; }
            set
            {
                if (tsStrategy != value)
                {
                    if (tsStrategy != null)
                    {
                        DataSource.RemoveChild(tsStrategy.DataSource);
                        tsStrategy.Dispose();
                    }
                    tsStrategy = value;
                    if (tsStrategy != null)
                    {
                        DataSource.AddChild(tsStrategy.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// The WI strategy's DataSource is given configuration contexts and added to the tree only
        /// if biStrategy is already set at assignment time; otherwise wiStrategy is stored but not
        /// linked. Its view context returns the BI strategy, read from the field at call time, so a
        /// later BI replacement is seen.
        /// </summary>
        TrdiPD6WIStrategy wiStrategy;
        internal TrdiPD6WIStrategy WiStrategy
        {
            get { return wiStrategy; }
            set
            {
                if (wiStrategy != value)
                {
                    if (wiStrategy != null)
                    {
                        DataSource.RemoveChild(wiStrategy.DataSource);
                        wiStrategy.Dispose();
                    }
                    wiStrategy = value;
                    if (wiStrategy != null && biStrategy != null)
                    {
                        wiStrategy.DataSource.ViewConfigurationContext = () => biStrategy;
                        wiStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                        wiStrategy.DataSource.DeactivateConfigurationContext = o => (o as IDisposable).Dispose();
                        DataSource.AddChild(wiStrategy.DataSource);
                    }
                }
            }
        }

        TrdiPD6WSStrategy wsStrategy;
        internal TrdiPD6WSStrategy WsStrategy
        {
            get { return wsStrategy; }
            set
            {
                if (wsStrategy != value)
                {
                    if (wsStrategy != null)
                    {
                        DataSource.RemoveChild(wsStrategy.DataSource);
                        wsStrategy.Dispose();
                    }
                    wsStrategy = value;
                    if (wsStrategy != null)
                    {
                        DataSource.AddChild(wsStrategy.DataSource);
                    }
                }
            }
        }

        TrdiPD6WEStrategy weStrategy;
        internal TrdiPD6WEStrategy WeStrategy
        {
            get { return weStrategy; }
            set
            {
                if (weStrategy != value)
                {
                    if (weStrategy != null)
                    {
                        DataSource.RemoveChild(weStrategy.DataSource);
                        weStrategy.Dispose();
                    }
                    weStrategy = value;
                    if (weStrategy != null)
                    {
                        DataSource.AddChild(weStrategy.DataSource);
                    }
                }
            }
        }

        TrdiPD6WDStrategy wdStrategy;
        internal TrdiPD6WDStrategy WdStrategy
        {
            get { return wdStrategy; }
            set
            {
                if (wdStrategy != value)
                {
                    if (wdStrategy != null)
                    {
                        DataSource.RemoveChild(wdStrategy.DataSource);
                        wdStrategy.Dispose();
                    }
                    wdStrategy = value;
                    if (wdStrategy != null)
                    {
                        DataSource.AddChild(wdStrategy.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the base constructor's view context (the strategy itself) with a delegate
        /// reading the biStrategy field. CreateConfigurationContext builds a new device view model
        /// on each call, and DeactivateConfigurationContext expects that object to implement
        /// IDisposable and disposes it.
        /// </summary>
        TrdiPD6BIStrategy biStrategy;
        internal TrdiPD6BIStrategy BiStrategy
        {
            get { return biStrategy; }
            set
            {
                if (biStrategy != value)
                {
                    if (biStrategy != null)
                    {
                        DataSource.RemoveChild(biStrategy.DataSource);
                        biStrategy.Dispose();
                    }

                    biStrategy = value;

                    if (biStrategy != null)
                    {
                        biStrategy.DataSource.ViewConfigurationContext = () => biStrategy;
                        biStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                        biStrategy.DataSource.DeactivateConfigurationContext = o => (o as IDisposable).Dispose();
                        DataSource.AddChild(biStrategy.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// Same wiring as BI, with the view context delegate reading the bsStrategy field at call
        /// time.
        /// </summary>
        TrdiPD6BSStrategy bsStrategy;
        internal TrdiPD6BSStrategy BsStrategy
        {
            get { return bsStrategy; }
            set
            {
                if (bsStrategy != value)
                {
                    if (bsStrategy != null)
                    {
                        DataSource.RemoveChild(bsStrategy.DataSource);
                        bsStrategy.Dispose();
                    }

                    bsStrategy = value;

                    if (bsStrategy != null)
                    {
                        bsStrategy.DataSource.ViewConfigurationContext = () => bsStrategy;
                        bsStrategy.DataSource.CreateConfigurationContext = () => CreateViewModel();
                        bsStrategy.DataSource.DeactivateConfigurationContext = o => (o as IDisposable).Dispose();
                        DataSource.AddChild(bsStrategy.DataSource);
                    }
                }
            }
        }

        TrdiPD6BEStrategy beStrategy;
        internal TrdiPD6BEStrategy BeStrategy
        {
            get { return beStrategy; }
            set
            {
                if (beStrategy != value)
                {
                    if (beStrategy != null)
                    {
                        DataSource.RemoveChild(beStrategy.DataSource);
                        beStrategy.Dispose();
                    }
                    beStrategy = value;
                    if (beStrategy != null)
                    {
                        DataSource.AddChild(beStrategy.DataSource);
                    }
                }
            }
        }

        TrdiPD6BDStrategy bdStrategy;
        internal TrdiPD6BDStrategy BdStrategy
        {
            get { return bdStrategy; }
            set
            {
                if (bdStrategy != value)
                {
                    if (bdStrategy != null)
                    {
                        DataSource.RemoveChild(bdStrategy.DataSource);
                        bdStrategy.Dispose();
                    }
                    bdStrategy = value;
                    if (bdStrategy != null)
                    {
                        DataSource.AddChild(bdStrategy.DataSource);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so one dictionary is shared by every device instance; it is created empty on
        /// first access and then reused.
        /// </summary>
        static ResourceDictionary resources;
        public override ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                {
                    resources = new ResourceDictionary();
                }

                return resources;
            }
        }

        /// <summary>
        /// A new view model is created on every call; the BI, BS and WI configuration contexts rely
        /// on this and dispose each one when deactivated.
        /// </summary>
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }
    }


    /// <summary>
    /// Shared base for all sentence strategies: holds latency and correction settings, persists
    /// them to XML and defines the Decode contract used by the device's routing. The constructor
    /// makes the strategy its own view context and sets neutral defaults: empty angles and a scale
    /// correction of 1.
    /// </summary>
    public abstract class TrdiPD6Strategy : DataSentenceStrategy, IAsciiSplitDecodeDataSentence, IVelocityHorizontalConfiguration, IRotation1DCorrection, IScale1DCorrection, IObservationConfiguration
    {
        protected TrdiPD6Strategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            DataSource.ViewConfigurationContext = () => this;
            MountingAngle = Angle.Empty;
            HeadingCorrection = Angle.Empty;
            SigmaHeadingCorrection = Angle.Empty;
            ScaleCorrection = 1;
        }


        /// <summary>
        /// Copied into every data sentence built by Decode. Defaults to TimeSpan.Zero and can be
        /// changed only inside this assembly or through FromXElement.
        /// </summary>
        public TimeSpan Latency { get; internal set; }

        /// <summary>
        /// LINQ to XML writes the TimeSpan in XML duration form, so a 250 ms latency becomes
        /// "PT0.25S"; the angles serialize themselves through their own ToXElement.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Version", "1.0"),
                new XElement("Latency", Latency),
                MountingAngle.ToXElement("MountingAngle"),
                HeadingCorrection.ToXElement("HeadingCorrection"),
                SigmaHeadingCorrection.ToXElement("SigmaHeadingCorrection"),
                new XElement("ScaleCorrection", ScaleCorrection),
                MountingAngle.ToXElement("MountingAngle"),
                HeadingCorrection.ToXElement("HeadingCorrection"),
                SigmaHeadingCorrection.ToXElement("SigmaHeadingCorrection"),
                new XElement("ScaleCorrection", ScaleCorrection));
            return element;
        }

        /// <summary>
        /// Settings are applied in order: Latency, MountingAngle, HeadingCorrection,
        /// SigmaHeadingCorrection, ScaleCorrection. A missing Latency element keeps the current
        /// latency, because the TimeSpan? cast yields null. A missing sigma falls back to
        /// Angle.Empty and a missing scale to 1, while the two Angle constructors always run on
        /// whatever Element returns.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            if (xElement == null)
            {
                return;
            }
            Latency = (TimeSpan?)xElement.Element("Latency") ?? Latency;
            MountingAngle = new Angle(xElement.Element("MountingAngle"));
            HeadingCorrection = new Angle(xElement.Element("HeadingCorrection"));
            SigmaHeadingCorrection = xElement.GetElementValue("SigmaHeadingCorrection", Angle.Empty);
            ScaleCorrection = xElement.GetElementValue("ScaleCorrection", 1D);
        }

        public Angle MountingAngle { get; set; }
        public Angle HeadingCorrection { get; set; }
        public Angle SigmaHeadingCorrection { get; set; }
        public double ScaleCorrection { get; set; }

        /// <summary>
        /// Implementations build a data sentence from the split fields and the raw bytes, publish
        /// it when it has observations and return whether they did; the device uses that result for
        /// its sentence count.
        /// </summary>
        public abstract bool Decode(TimeSpan systemTime, string[] split, byte[] data);
    }

    public class TrdiPD6SAStrategy : TrdiPD6Strategy
    {
        public TrdiPD6SAStrategy(IUniqueName parent) : base(parent, "SA", typeof(SADataSentence))
        {
        }

        /// <summary>
        /// Delegates unchanged to the base, so SA persists the same fields as every other category.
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
        /// Each successful call raises one new-sentence notification; a line that parses into zero
        /// observations is dropped and reported as not decoded.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            SADataSentence ds = new SADataSentence(systemTime, split) { Latency = Latency, Data = data };

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }

    public class TrdiPD6TSStrategy : TrdiPD6Strategy
    {
        public TrdiPD6TSStrategy(IUniqueName parent) : base(parent, "TS", typeof(TSDataSentence))
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Same pattern as SA: the raw bytes and the configured latency travel with the sentence,
        /// and only sentences with observations are published.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            TSDataSentence ds = new TSDataSentence(systemTime, split) { Latency = Latency, Data = data };

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }

    public class TrdiPD6WIStrategy : TrdiPD6Strategy
    {
        public TrdiPD6WIStrategy(IUniqueName parent) : base(parent, "WI", typeof(WIDataSentence))
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Publishes only when the parsed sentence holds at least one observation; otherwise
        /// returns false so the device does not count the line.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            WIDataSentence ds = new WIDataSentence(systemTime, split) { Latency = Latency, Data = data };

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }

    public class TrdiPD6WSStrategy : TrdiPD6Strategy
    {
        public TrdiPD6WSStrategy(IUniqueName parent) : base(parent, "WS", typeof(WSDataSentence))
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Builds the WS sentence from all comma fields, including the first one carrying the code,
        /// and publishes it only if it has observations.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            WSDataSentence ds = new WSDataSentence(systemTime, split) { Latency = Latency, Data = data };

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }

    public class TrdiPD6WEStrategy : TrdiPD6Strategy
    {
        public TrdiPD6WEStrategy(IUniqueName parent) : base(parent, "WE", typeof(WEDataSentence))
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Same publish-if-non-empty rule as the other categories, with WE-specific parsing done by
        /// the sentence type.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            WEDataSentence ds = new WEDataSentence(systemTime, split) { Latency = Latency, Data = data };

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }

    public class TrdiPD6WDStrategy : TrdiPD6Strategy
    {
        /// <summary>
        /// Four extra child channels under the WD DataSource, created once in the constructor and
        /// written on every decode.
        /// </summary>
        private readonly DataSource<DistanceObservation> eastDataSource;
        private readonly DataSource<DistanceObservation> northDataSource;
        private readonly DataSource<DistanceObservation> upDataSource;
        private readonly DataSource<DistanceObservation> rangeDataSource;

        public TrdiPD6WDStrategy(IUniqueName parent) : base(parent, "WD", typeof(WDDataSentence))
        {
            eastDataSource = DataSource.AddChild<DistanceObservation>("East", "East");
            northDataSource = DataSource.AddChild<DistanceObservation>("North", "North");
            upDataSource = DataSource.AddChild<DistanceObservation>("Up", "Up");
            rangeDataSource = DataSource.AddChild<DistanceObservation>("Range", "Range");
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// The four distance values are published before the observation check, so they go out for
        /// every decoded WD line, stamped with the sentence's ActualSystemTime, even when the
        /// sentence itself is not published and returns false.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            WDDataSentence ds = new WDDataSentence(systemTime, split) { Latency = Latency, Data = data };

            eastDataSource.Publish(new DistanceObservation(ds.ActualSystemTime, ds.East));
            northDataSource.Publish(new DistanceObservation(ds.ActualSystemTime, ds.North));
            upDataSource.Publish(new DistanceObservation(ds.ActualSystemTime, ds.Up));
            rangeDataSource.Publish(new DistanceObservation(ds.ActualSystemTime, ds.Range));

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }

    public class TrdiPD6BIStrategy : TrdiPD6Strategy
    {
        public TrdiPD6BIStrategy(IUniqueName parent) : base(parent, "BI", typeof(BIDataSentence))
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        /// <summary>
        /// Load errors are written to the trace and swallowed. Because the base applies settings
        /// one by one, a failure partway leaves earlier ones updated: if MountingAngle fails to
        /// parse, Latency has already changed while the heading, sigma and scale values keep their
        /// old values.
        /// </summary>
        public override void FromXElement(XElement xElement)
        {
            try
            {
                if (xElement == null)
                {
                    return;
                }
                base.FromXElement(xElement);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to load RDI PD6 BI String device configuration: {0}", e.Message));
            }
        }

        /// <summary>
        /// Decodes BI lines with the same publish-if-non-empty rule; latency and corrections for BI
        /// are the ones persisted in the device configuration.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            BIDataSentence ds = new BIDataSentence(systemTime, split) { Latency = Latency, Data = data };

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }

    public class TrdiPD6BSStrategy : TrdiPD6Strategy
    {
        public TrdiPD6BSStrategy(IUniqueName parent) : base(parent, "BS", typeof(BSDataSentence))
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// Like BI, BS settings are persisted by the device; decoding publishes only sentences with
        /// observations.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            BSDataSentence ds = new BSDataSentence(systemTime, split) { Latency = Latency, Data = data };

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }

    public class TrdiPD6BEStrategy : TrdiPD6Strategy
    {
        public TrdiPD6BEStrategy(IUniqueName parent) : base(parent, "BE", typeof(BEDataSentence))
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
        }

        /// <summary>
        /// BE settings are not written by the device's ConfigToXElement, so its latency stays at
        /// whatever the running instance holds; decoding follows the shared publish-if-non-empty
        /// rule.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            BEDataSentence ds = new BEDataSentence(systemTime, split) { Latency = Latency, Data = data };

            if (ds.Observations.Count > 0)
            {
                NotifyNewDataSentence(ds);
                return true;
            }
            return false;
        }
    }
}
