/*
 * Turns each received byte chunk into a ValeportSoundVelocitySentence and publishes it. It also
 * persists the latency that is stamped on every sentence.
 */
using System;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.Text;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.ValeportSV
{

    public class ValeportSVDataSentenceStrategy :
        DataSentenceStrategy,
        IDecodeDataSentence
    {
        private DataSource remoteDataSource;

        public ValeportSVDataSentenceStrategy(IUniqueName parent)
            : base(parent, "ValeportSoundVelocity", typeof(ValeportSoundVelocitySentence))
        {
        }

        public override XElement ToXElement(XName name)
        {
            XElement xElement = new XElement(name, new XAttribute("Version", "1.0"));

            xElement.Add(new XElement("Latency", Latency));

            return xElement;
        }

        public override void FromXElement(XElement xElement)
        {
            // The explicit cast yields null when the Latency element is absent, and the current
            // latency is then kept.
            TimeSpan? latency = (TimeSpan?)xElement.Element("Latency");

            Latency = latency.HasValue ? latency.GetValueOrDefault() : Latency;
        }

        public TimeSpan Latency { get; internal set; }

        /// <summary>
        /// The whole array is read as ASCII, and the sentence keeps both that text and the raw
        /// bytes. The method returns true whenever publishing does not throw.
        /// </summary>
        public bool Decode( TimeSpan systemTime, byte[] data)
        {
            var str = ASCIIEncoding.ASCII.GetString(data, 0, data.Length);

            var dataSentence = new ValeportSoundVelocitySentence(systemTime, ASCIIEncoding.ASCII.GetString(data, 0, data.Length))
            {
                Latency = Latency,
                Data = data
            };

            NotifyNewDataSentence(dataSentence);

            return true;
        }
    }
}
