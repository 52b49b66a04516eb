/*
 * Models a generic USBL beacon identified by a single channel string, with an IUsblSensor adapter
 * that exposes it to USBL code. The adapter reads its identity, name and channels straight from
 * the beacon. It creates 2D position and elevation data sources under the beacon's Id and
 * registers them as children of the beacon's data source, so observations published through the
 * sensor appear under the beacon. The beacon adds its type name, a version and its channel to the
 * base XML.
 */
using System;
using System.Xml.Linq;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Every channel-related member (Code, InterrogateChannel, ReplyChannel) returns the beacon's
    /// current Channel, so a change to the channel shows up here at once.
    /// </summary>
    class GenericUsblUsblSensor : IUsblSensor
    {
        private GenericUsblBeacon genericUsblBeacon;

        internal GenericUsblUsblSensor(GenericUsblBeacon genericUsblBeacon)
        {
            this.genericUsblBeacon = genericUsblBeacon;

            // Both data sources are named within the beacon's Id, so each beacon gets its own
            // sources.
            Geographic2DDataSource =
                Geographic2DDataSource.Create(Id, nameof(Geographic2DObservation), () => Geodesy.Instance.Working);

            ElevationDataSource = 
                DataSource<ElevationObservation>.Create(UniqueName.CreateForNamespace(Id, nameof(ElevationObservation)));

            genericUsblBeacon.DataSource.AddChild(Geographic2DDataSource);
            genericUsblBeacon.DataSource.AddChild(ElevationDataSource);
        }

        public Guid Id => genericUsblBeacon.Id;
        public string Name => genericUsblBeacon.Name;
        public string Description => genericUsblBeacon.Description;
        public RangerTransponderType RangerTransponderType => RangerTransponderType.WSM;
        public string Code => genericUsblBeacon.Channel;
        public string Alias { get; set; }
        public string InterrogateChannel => genericUsblBeacon.Channel;
        public string ReplyChannel => genericUsblBeacon.Channel;
        /// <summary>
        /// Fixed at zero and WSM, whatever the beacon's settings.
        /// </summary>
        public TimeSpan TurnAroundTime => TimeSpan.Zero;
        public Geographic2DDataSource Geographic2DDataSource { get; private set; }
        public DataSource<ElevationObservation> ElevationDataSource { get; private set; }
        public void Publish(Geographic2DObservation observation)
        {
            // Null observations are dropped rather than published.
            if (observation != null)
                Geographic2DDataSource.Publish(observation);
        }

        public void Publish(ElevationObservation observation)
        {
            if (observation != null)
                ElevationDataSource.Publish(observation);
        }
    }

    public class GenericUsblBeacon : Beacon
    {
        public const string TypeName = "Generic USBL";

        public GenericUsblBeacon()
            : this(Guid.NewGuid())
        {
        }

        public GenericUsblBeacon(Guid id)
            : base(id)
        {
            // The default channel is "B31". Name is copied from it once here and does not follow
            // later changes to Channel.
            Channel = "B31";
            Name = Channel;
            // The sensor is built last, after Channel and Name are set.
            UsblSensor = new GenericUsblUsblSensor(this);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(
                new XAttribute("Type", TypeName),
                new XAttribute("Version", "1.0"));

            // An empty or null channel is left out of the XML. On reload the channel then keeps
            // its current value.
            if (!string.IsNullOrEmpty(Channel))
                element.Add(new XElement("Channel", Channel));

            return element;
        }

        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);

            // A missing Channel element keeps the existing value, which is "B31" for a newly
            // constructed beacon.
            Channel = (string)xElement.Element("Channel") ?? Channel;
        }

        public override string DisplayTypeName => TypeName;

        public String Channel { get; set; }
    }
}
