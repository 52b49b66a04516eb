/*
 * Defines the Compatt 5 beacon and the sensor objects it owns. The base Beacon constructor creates
 * the beacon's DataSource first. Each sensor's constructor then attaches its own child data
 * sources under it, so sensors must be built only after that base constructor has run. Sensors
 * keep a reference to their Compatt5 and read its Channel, Address and TurnAroundTime each time
 * they are asked, so later edits to the beacon show through. Serialization extends the base XML
 * with a Type attribute and the address and channel, which BeaconFactory uses to rebuild a
 * Compatt5.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Maps;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Models
{
	/// <summary>
	/// USBL view of a Compatt5: its Code and interrogate and reply channels are all derived from
	/// the beacon's current Channel.
	/// </summary>
	class Compatt5UsblSensor : IUsblSensor
	{
		private Compatt5 compatt5;
		private UniqueName uniqueName;

		internal Compatt5UsblSensor(Compatt5 compatt5)
		{
			this.compatt5 = compatt5;

			// The id is namespaced under the beacon's id, so each Compatt5 gets its own USBL
			// sensor identity.
			uniqueName = UniqueName.CreateForNamespace(compatt5.Id, "USBLSensor", "USBL Sensor");
			
			var child = DataSourceFactory.Create(uniqueName);
			compatt5.DataSource.AddChild(child);

			// The working geodesy is supplied as a delegate rather than a captured value.
			Geographic2DDataSource = Geographic2DDataSource.Create(Id, typeof(Geographic2DObservation).Name, () => Geodesy.Instance.Working);
			child.AddChild(Geographic2DDataSource);

			ElevationDataSource = child.AddChild<ElevationObservation>(typeof (ElevationObservation).Name);
		}

		#region Implementation of IUniqueName

		public Guid Id { get { return uniqueName.Id; } }
		public string Name { get { return uniqueName.Name; } }
		public string Description { get { return uniqueName.Description; } }

		#endregion

		#region Implementation of IUsblSensor

		public RangerTransponderType RangerTransponderType { get { return RangerTransponderType.WSM; } }
		/// <summary>
		/// With the default channel this is "B21", and BeaconService indexes USBL sensors by this
		/// code.
		/// </summary>
		public string Code { get { return compatt5.Channel; } }
		public string Alias { get; set; }

        /// <summary>
        /// For channel "B21" this yields "HPRB21"; the reply channel is the same string.
        /// </summary>
        public string InterrogateChannel { get { return "HPR" + compatt5.Channel; } }
        public string ReplyChannel { get { return "HPR" + compatt5.Channel; } }

        public TimeSpan TurnAroundTime
        {
            get
            {
                // Drops the first character and parses the rest: "B21" gives 21. A channel whose
                // remainder is not an integer makes int.Parse throw, and a null channel throws
                // before that.
                return HprBeacon.GetTurnAroundTime(int.Parse(compatt5.Channel.Substring(1)));
            }
        }

        public Geographic2DDataSource Geographic2DDataSource { get; private set; }
		public DataSource<ElevationObservation> ElevationDataSource { get; private set; }

		public void Publish(Geographic2DObservation observation)
		{
			if (observation != null)
			{
				Geographic2DDataSource.Publish(observation);
			}
		}

		public void Publish(ElevationObservation observation)
		{
			if (observation != null)
			{
				ElevationDataSource.Publish(observation);
			}
		}

		#endregion
	}

	/// <summary>
	/// Shared base for the depth, pitch/roll and heading sensors: it creates one data source per
	/// sensor, named under the beacon's id, and hangs it under the beacon's DataSource.
	/// </summary>
	abstract class Compatt5Sensor : ICompattSensor
	{
		private UniqueName uniqueName;
		protected Compatt5 compatt5;
		private DataSource dataSource;

		internal Compatt5Sensor(Compatt5 compatt5, string staticName, string displayName, string description)
		{
			this.compatt5 = compatt5;

			uniqueName = UniqueName.CreateForNamespace(compatt5.Id, staticName, displayName, description);
			
			dataSource = DataSourceFactory.Create(this);
			
			compatt5.DataSource.AddChild(dataSource);
		}

		#region IUniqueName

			#region Implementation of IUniqueName

			public Guid Id { get { return uniqueName.Id; } }
			public string Name { get { return uniqueName.Name; } }
			public string Description { get { return uniqueName.Description; } }

			#endregion

			#region Implementation of ISensor

			public DataSource DataSource { get { return dataSource; } }

			#endregion

		#endregion

		#region ICompattSensor

			#region Implementation of ICompattSensor

			public string Address { get { return compatt5.Address; } }
            /// <summary>
            /// This is the beacon's settable TurnAroundTime, which stays zero until assigned, not
            /// the channel-derived value the USBL sensor reports.
            /// </summary>
            public TimeSpan TurnAroundTime { get { return compatt5.TurnAroundTime; } }

			#endregion

		#endregion
	}

	class Compatt5DepthSensor : Compatt5Sensor, IDepthSensor
	{
		private DataSource<ElevationObservation> elevationDataSource;

		internal Compatt5DepthSensor(Compatt5 compatt5)
			: base(compatt5, "Depth Sensor", "Depth Sensor", "Depth Sensor")
		{
			elevationDataSource = this.DataSource.AddChild<ElevationObservation>("Elevation");
		}

		#region Implementation of IDepthSensor

		public DataSource<ElevationObservation> ElevationDataSource { get { return elevationDataSource; } }

		public void Publish(ElevationObservation observation)
		{
			if (observation != null)
			{
				elevationDataSource.Publish(observation);
			}
		}

		#endregion
		
	}

	class Compatt5PitchRollSensor : Compatt5Sensor, IPitchRollSensor
	{
		private DataSource<PitchRollObservation> pitchRollDataSource;

		internal Compatt5PitchRollSensor(Compatt5 compatt5)
			: base(compatt5, "Pitch/Roll Sensor", "Pitch/Roll Sensor", "Pitch/Roll Sensor")
		{
			pitchRollDataSource = this.DataSource.AddChild<PitchRollObservation>("Pitch-Roll");
		}

		#region Implementation of IPitchRollSensor

		public DataSource<PitchRollObservation> PitchRollDataSource { get { return pitchRollDataSource; } }

		public void Publish(PitchRollObservation observation)
		{
			if (observation != null)
			{
				pitchRollDataSource.Publish(observation);
			}
		}

		#endregion
	}

	class Compatt5HeadingSensor : Compatt5Sensor, IHeadingSensor
	{
		private DataSource<HeadingObservation> headingDataSource;

		internal Compatt5HeadingSensor(Compatt5 compatt5)
			: base(compatt5, "Heading Sensor", "Heading Sensor", "Heading Sensor")
		{
			headingDataSource = this.DataSource.AddChild<HeadingObservation>("Heading");
		}

		#region Implementation of IHeadingSensor

		public DataSource<HeadingObservation> HeadingDataSource { get { return headingDataSource; } }

		public void Publish(HeadingObservation observation)
		{
			if (observation != null)
			{
				headingDataSource.Publish(observation);
			}
		}

		#endregion
	}

	/// <summary>
	///     Defines a beacon that can be interrogated or query for its location.  With this type of beacon either the unit 
	///     interrogates the beacon or it sends its location directly to the Nav Unit.  In either case, the Nav Unit 
	///     receives via RTS its latitude, longitude, elevations (depth), and time.
	/// </summary>
	public class Compatt5 : Beacon
	{
		/// <summary>
		/// Written as the Type attribute; BeaconFactory accepts both "Compatt 5" and "Compatt5".
		/// </summary>
		public const string TypeName = "Compatt 5";

        /// <summary>
        /// Starts at 0, so the first AddressInt assignment in the constructor always differs and
        /// runs the setter.
        /// </summary>
        private int addressInt;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Compatt5()
            : this(Guid.NewGuid())
        {
        }

        /// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="id">Beacon Id</param>
		public Compatt5(Guid id)
			: base(id)
		{
			
			// Field initializers run before the base constructor, so MinAddress is already 100
			// here. The setter stores 100 and sets Address to "100".
			AddressInt = this.MinAddress;
			Channel = "B21";

			// Name is still null at this point, so FormatName returns "100 B21".
			Name = FormatName(Name, AddressInt, Channel);

            // Build sensor
            UsblSensor = new Compatt5UsblSensor(this);

			// Build sensor
			DepthSensor = new Compatt5DepthSensor(this);

			// Build sensor
			PitchRollSensor = new Compatt5PitchRollSensor(this);
		}
		#region Serialization

        /// <summary>
        /// MinAddress and MaxAddress are the bounds handed to MathHelpers.Clamp in AddressInt. They
        /// are not serialized, so a reload keeps the defaults.
        /// </summary>
        public int MinAddress = 100;

		public int MaxAddress = 6314;

		/// <summary>
		///     Serialize to <see cref="XElement" />
		/// </summary>
		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);
			// The Type attribute is what lets BeaconFactory choose Compatt5 when this element is
			// read back.
			element.Add(
				new XAttribute("Type", TypeName),
				new XAttribute("Version", "1.0"),
				new XElement("Address", AddressInt),
				new XElement("Channel", Channel));

			return element;
		}

		/// <summary>
		///     Deserialize from <see cref="XElement" />
		/// </summary>
		public override void FromXElement(XElement element)
		{
			// Base fields load first. A missing Channel or Address element keeps the current
			// value. Address text that is not an integer makes the int? conversion throw.
			base.FromXElement(element);
			
			Channel = (string)element.Element("Channel") ?? Channel;
			AddressInt = (int?)element.Element("Address") ?? AddressInt;
		}

		#endregion
		/// <summary>
		/// The type of Acoustic Beacon this is.
		/// </summary>
		public override string DisplayTypeName { get { return TypeName; } }

        /// <summary>
        /// Gets or sets the address printed on the Compatt label
        /// </summary>
        public int AddressInt 
        {
            get 
            {
                return addressInt;
            }
            set
            {
                // The raw value is compared before clamping. Setting 7000 when the address is 6314
                // still runs the setter, but the clamped value matches, so the Address setter sees
                // no change.
                if (addressInt != value)
                {
                    addressInt = MathHelpers.Clamp(value, MinAddress, MaxAddress);
                    // Keeps the string Address in step with the clamped number, which raises
                    // HandleAddressChanged and the Address notification.
                    Address = addressInt.ToString();
                }
            }
        }

		/// <summary>
		///     Gets or sets the Channel for the beacon
		/// </summary>
		public string Channel { get; set; }

        /// <summary>
        ///     Gets or sets the Time the beacon takes to process
        /// </summary>
		public TimeSpan TurnAroundTime { get; set; }

		/// <summary>
		/// Format the current name so it is guaranteed to show the address and channel
		/// </summary>
		/// <param name="currentName">current name</param>
		/// <param name="address">PPU number</param>
		/// <param name="channel">disposition frame</param>
		/// <returns>new name</returns>
		public static string FormatName(string currentName, int address, string channel)
		{
			// A blank name gets a fresh "address channel" name, e.g. "250 B07".
			if (string.IsNullOrWhiteSpace(currentName))
			{
				return string.Format("{0} {1}", address.ToString(), channel);
			}

			// Replace 3 or 4 consecutive digits with address
			string value = Regex.Replace(currentName, @"\d{3,4}", match => address.ToString());

			// Replace BNN with disposition frame
			value = Regex.Replace(value, @"B\d{2}", match => channel);

			// Each run of three or four digits becomes the address, and each "B" plus two digits
			// becomes the channel. For example, "Tx 100 B21" with 250 and "B07" becomes "Tx 250
			// B07"; a name with neither pattern comes back unchanged.
			return value;
		}
	}
}
