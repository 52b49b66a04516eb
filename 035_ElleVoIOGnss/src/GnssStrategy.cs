/*
 * Defines the protocol strategies a Gnss device can mount and the factory that builds them, either
 * by type with default categories or from saved XML. Each concrete strategy supplies its raw
 * recording format, the stream transport that frames incoming bytes, a status view model and a
 * Decode method. The base class keeps the shared checksum, sentence-time and latency settings and
 * writes or reads them as XML. ToXElement records the Type so that Create(XElement) can pick the
 * matching class before FromXElement restores the settings.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.IO.Gnss.MHI;
using ElleVo.IO.Gnss.Wrn6;
using ElleVo.IO.Gnss.WesternGecoTrinav;
using ElleVo.IODevice;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Gnss.SymmetricomXli;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
namespace ElleVo.IO.Gnss
{
    /// <summary>
    /// Members are written by name as the Type element in ToXElement and used by Create(XElement)
    /// to choose the class.
    /// </summary>
    internal enum GnssStrategyType
    {
        WesternGecoTrinav,
        SymmetricomXli,
        MHI,
        WRN6
    }

    internal abstract class GnssStrategy : DataSentenceStrategy
    {
        public abstract RawFileFormat RawFileFormat { get; }
        public abstract GnssStrategyType Type { get; }

        public abstract StreamDataTransport CreateDataTransport(IOChannel ioChannel);
        public abstract StreamDataTransportViewModel CreateStreamVM(DataTransport transport);
        /// <summary>
        /// Returns true when the bytes formed a decoded sentence; Gnss counts only true results.
        /// </summary>
        public abstract bool Decode(TimeSpan systemTime, byte[] data, int offset, int count);

        public static GnssStrategy Create(IUniqueName parent, GnssStrategyType type, IoStrategy ioStrategy)
        {
            switch (type)
            {
                case GnssStrategyType.WesternGecoTrinav:
                    return new WesternGecoTrinavStrategy(parent, "WesternGecoTrinav", typeof(WesternGecoTrinavDataSentence));
                case GnssStrategyType.SymmetricomXli:
                    // Only the SymmetricomXli strategy receives the IoStrategy.
                    return new SymmetricomXliStrategy(parent, "SymmetricomXli", typeof(SymmetricomXliTimeSentence), ioStrategy);
                case GnssStrategyType.MHI:
                    return new MhiNavGpsDataSentenceStrategy(parent, "MHI NAV GPS", typeof(MhiNavGpsDataSentence));
                case GnssStrategyType.WRN6:
                    return new Wrn6DataSentenceStrategy(parent, "WRN6", typeof(Wrn6Message3DataSentence));
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
		
		public static GnssStrategy Create(IUniqueName parent, XElement element, IoStrategy ioStrategy)
        {
            // Category is used only for WesternGecoTrinav; the other types are rebuilt with their
            // fixed category names whatever was saved.
            var type = element.GetElementValue<GnssStrategyType>("Type");
            var category = (string) element.Element("Category");

            switch (type)
            {
                case GnssStrategyType.WesternGecoTrinav:
                    var strategyWesternGeco = new WesternGecoTrinavStrategy(parent, category, typeof(WesternGecoTrinavDataSentence));
                    strategyWesternGeco.FromXElement(element);
                    return strategyWesternGeco;
                case GnssStrategyType.SymmetricomXli:
                    var strategySymmetricom = new SymmetricomXliStrategy(parent, "SymmetricomXli", typeof(SymmetricomXliTimeSentence), ioStrategy);
                    strategySymmetricom.FromXElement(element);
                    return strategySymmetricom;
                case GnssStrategyType.MHI:
                    var mhiStrategy = new MhiNavGpsDataSentenceStrategy(parent, "MHI NAV GPS", typeof(MhiNavGpsDataSentence));
                    mhiStrategy.FromXElement(element);
                    return mhiStrategy;
                case GnssStrategyType.WRN6:
                    var wrn6Strategy = new Wrn6DataSentenceStrategy(parent, "WRN6", typeof(Wrn6Message3DataSentence));
                    wrn6Strategy.FromXElement(element);
                    return wrn6Strategy;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        protected GnssStrategy(IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
        }

        public override XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(new XElement("Type", Type));
            // Category is written from Name, which Create(XElement) passes back as the category
            // for WesternGecoTrinav.
            element.Add(new XElement("Category", Name));
            element.Add(new XElement("UseChecksum", UseChecksum));
            element.Add(new XElement("UseSentenceTime", UseSentenceTime));
            // TimeSpan content is written in XML duration form, e.g. 500 ms becomes PT0.5S, which
            // the TimeSpan? cast in FromXElement reads back.
            element.Add(new XElement("Latency", Latency));

            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            // Missing elements fall back to false or zero, so an element holding only Type and
            // Category still loads.
            UseSentenceTime = (bool?) xElement.Element("UseSentenceTime") ?? false;
            Latency = (TimeSpan?) xElement.Element("Latency") ?? TimeSpan.Zero;
            UseChecksum = (bool?) xElement.Element("UseChecksum") ?? false;
        }

        public bool UseSentenceTime { get; set; }

        public bool UseChecksum { get; set; }

        public TimeSpan Latency { get; set; }

        /// <summary>
        /// Neither written by ToXElement nor read by FromXElement, so it does not survive a save
        /// and load.
        /// </summary>
        public bool UseManualLatency { get; set; }
    }
}
