/*
 * Models an SST beacon identified by a three-digit interrogate channel and a two-digit reply
 * channel, together with SstUsblCode, which presents that beacon as a USBL sensor. SstUsblCode
 * forwards identity, channels and turnaround time to the beacon it wraps. It also creates two data
 * sources, registered under the beacon's data source, through which position and elevation
 * observations are published. The beacon builds its SstUsblCode last in its constructor, after the
 * channels and name are set, and serialises the channels alongside the base beacon XML.
 */
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class SstUsblCode : IUsblSensor, IUniqueName
    {
        SstBeacon sstBeacon;
        public SstUsblCode(SstBeacon sstBeacon)
        {
            // The beacon must be stored first, because Id reads it and is used to key both new
            // data sources.
            this.sstBeacon = sstBeacon;
            this.Geographic2DDataSource = Geographic2DDataSource.Create(this.Id, typeof(Geographic2DObservation).Name, () => Geodesy.Instance.Working, null, null, null);
            this.ElevationDataSource = DataSource<ElevationObservation>.Create(UniqueName.CreateForNamespace(this.Id, typeof(ElevationObservation).Name), null);
            sstBeacon.DataSource.AddChild(this.Geographic2DDataSource);
            sstBeacon.DataSource.AddChild(this.ElevationDataSource);
        }
        public Guid Id => sstBeacon.Id;
        public string Name => sstBeacon.Name;
        public string Description => sstBeacon.Description;

        public RangerTransponderType RangerTransponderType => RangerTransponderType.SST;

        public string Code { get; set; }
        public string Alias { get; set; }
        public string InterrogateChannel => sstBeacon.InterrogateChannel;
        public string ReplyChannel => sstBeacon.ReplyChannel;
        public TimeSpan TurnAroundTime => sstBeacon.TurnAroundTime;
        public Geographic2DDataSource Geographic2DDataSource { get; private set; }
        public DataSource<ElevationObservation> ElevationDataSource { get; private set; }

        public void Publish(Geographic2DObservation observation)
        {
            // Null observations are dropped rather than published.
            if (observation != null)
            {
                this.Geographic2DDataSource.Publish(observation);
            }
        }
        public void Publish(ElevationObservation observation)
        {
            if (observation != null)
            {
                this.ElevationDataSource.Publish(observation);
            }
        }
    }

    /// <summary>
    /// SST Beacon
    /// </summary>
    public class SstBeacon : Beacon
    {
        /// <summary>
        /// Shared by every SST beacon; TurnAroundTime exposes this fixed 400 ms value.
        /// </summary>
        private static TimeSpan SstTurnAroundTime = TimeSpan.FromMilliseconds(400);
        public const string TypeName = "SST";

        public SstBeacon()
            : this(Guid.NewGuid())
        {
        }

        public SstBeacon(Guid id)
            : base(id)
        {
            this.InterrogateChannel = "001";
            this.ReplyChannel = "01";
            // With the defaults this gives the name "SST 001-01".
            this.Name = FormatName(string.Empty, this.InterrogateChannel, this.ReplyChannel);
            this.UsblSensor = new SstUsblCode(this);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // The attributes and channel elements are added after whatever the base class wrote.
            element.Add(
                new XAttribute("Type", TypeName),
                new XAttribute("Version", "1.0"),
                new XElement("InterrogateChannel", this.InterrogateChannel),
                new XElement("ReplyChannel", this.ReplyChannel)
                );
            return element;
        }

        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);
            // A missing channel element gives null here, and Name is not recomputed from the
            // loaded channels.
            this.InterrogateChannel = (string)element.Element("InterrogateChannel");
            this.ReplyChannel = (string)element.Element("ReplyChannel");
        }

        public override string DisplayTypeName
        {
            get { return TypeName; }
        }

        /// <summary>
        /// Three digit interrogate channel
        /// </summary>
        public string InterrogateChannel { get; set; }

        /// <summary>
        /// Two digit reply channel
        /// </summary>
        public string ReplyChannel { get; set; }

        /// <summary>
        /// These lists are built on first access: "001" through "410" for interrogate channels and
        /// "01" through "16" for reply channels.
        /// </summary>
        public static Lazy<IList<string>> InterrogateChannels = new Lazy<IList<string>>(() => new List<string>(Enumerable.Range(1, 410).Select(x => x.ToString("D3"))));
        public static Lazy<IList<string>> ReplyChannels = new Lazy<IList<string>>(() => new List<string>(Enumerable.Range(1, 16).Select(x => x.ToString("D2"))));

        public TimeSpan TurnAroundTime => SstTurnAroundTime;

        public static string FormatName(string currentName, string interrogateChannel, string replyChannel)
        {
            // A blank name gets the default form. Otherwise every three-digits-dash-two-digits run
            // is replaced, so "Pier SST 001-01" with channels 123 and 07 becomes "Pier SST
            // 123-07", and a name without such a run is returned unchanged.
            if (string.IsNullOrWhiteSpace(currentName))
            {
                return string.Format("SST {0}-{1}", interrogateChannel, replyChannel);
            }
            else
            {
                return Regex.Replace(currentName, @"\d{3}-\d{2}",
                    (match) => string.Format("{0}-{1}", interrogateChannel, replyChannel));
            }
        }
    }
}
