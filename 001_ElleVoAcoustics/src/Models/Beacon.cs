using System;
using System.ComponentModel;
using System.Xml.Linq;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.NavViewCore.Observations;
using Coordinates = ElleVo.Common.Coordinates;
namespace ElleVo.Acoustics.Models
{
	/// <summary>
	///     Defines an interface for beacons.
	/// </summary>
	public abstract class Beacon : BindableObject, IUniqueName
	{
		private string name, description, address;

        public abstract string DisplayTypeName
        {
            get;
        }

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="id">Unique identifier</param>
		protected Beacon(Guid id)
		{
			Id = id;
			GraphicConfig = new GraphicConfig();

			// The data source is created after Id is set, since it is built from this object.
			DataSource = DataSourceFactory.Create(this);
		}

		/// <summary>
		///     Gets the unique identifier
		/// </summary>
		public Guid Id { get; private set; }

		/// <summary>
		///     Gets or sets the name.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
					NotifyOfPropertyChange("Name");
				}
			}
		}

		/// <summary>
		///     Gets or sets the description.
		/// </summary>
		public string Description
		{
			get { return description; }
			set
			{
				if (description != value)
				{
					description = value;
					NotifyOfPropertyChange("Description");
				}
			}
		}

		/// <summary>
		///     Address assigned to the beacon
		/// </summary>
		public string Address
		{
			get => address;
            set
            {
				if (address != value)
                {
					address = value;
					// Runs before the change notification so subclass state derived from the
					// address is current when listeners read it.
					HandleAddressChanged(address);
					NotifyOfPropertyChange("Address");
				}
            }
        }

		/// <summary>
		///     Gets the underlying <see cref="RealTimeObservationService.DataSource"/> so that children can be created
		/// </summary>
		public DataSource DataSource { get; private set; }

		/// <summary>
		///     Get or manage capabilities
		/// </summary>
		public BeaconCapabilities Capabilities { get; set; }

		/// <summary>
		///     Location of the beacon
		/// </summary>
		public Geographic3DLocation GeoLocation { get; set; }

		/// <summary>
		///     Coordinates - horizontal portion of geo position
		/// </summary>
		public Geographic2D Geographic2D
		{
			// With no location an empty coordinate is returned instead of null.
			get { return GeoLocation == null ? new Geographic2D() : GeoLocation.Geographic2D; }
		}

		/// <summary>
		///     Elevation - "Up" ∈ [0, ∞). "Down" ∈ (-∞, 0)
		/// </summary>
		public Length Elevation
		{
			// With no location the elevation reads as zero, the boundary between "Up" and "Down".
			get { return GeoLocation == null ? Length.FromElevation(0.0) : GeoLocation.ElevationLength; }
		}

		/// <summary>
		///     If equipped, this is the USBL (Ultra Short BaseLine) sensor reporting interface
		/// </summary>
		public IUsblSensor UsblSensor { get; protected set; }

		/// <summary>
		///     True if the Beacon has a <see cref="IUsblSensor"/>. False otherwise.
		/// </summary>
		public bool HasUsblSensor { get { return UsblSensor != null; } }

		/// <summary>
		///     If equipped, this is the depth sensor reporting interface
		/// </summary>
		public IDepthSensor DepthSensor { get; protected set; }

		/// <summary>
		///     True if the Beacon has a <see cref="IDepthSensor"/>. False otherwise.
		/// </summary>
		public bool HasDepthSensor { get { return DepthSensor != null; } }

		/// <summary>
		///     If equipped, this is the pitch and roll sensor reporting interface
		/// </summary>
		public IPitchRollSensor PitchRollSensor { get; protected set; }

		/// <summary>
		///     True if the Beacon has a <see cref="IPitchRollSensor"/>. False otherwise.
		/// </summary>
		public bool HasPitchRollSensor { get { return PitchRollSensor != null; } }

		/// <summary>
		///     If equipped, this is the heading sensor reporting interface
		/// </summary>
		public IHeadingSensor HeadingSensor { get; protected set; }

		/// <summary>
		///     True if the Beacon has a <see cref="IHeadingSensor"/>. False otherwise.
		/// </summary>
		public bool HasHeadingSensor { get { return HeadingSensor != null; } }

		/// <summary>
		///     Configure how the beacon is depicted on a map
		/// </summary>
		public GraphicConfig GraphicConfig { get; internal set; }

		/// <summary>
		///     Serialize to <see cref="XElement"/>
		/// </summary>
		public virtual XElement ToXElement(XName name)
		{
			// Name and Description are written only when non-empty, so an empty value reads back
			// as absent.
			XElement element = new XElement(name, new XElement("Id", Id));

			if (!string.IsNullOrEmpty(Name))
			{
				element.Add(new XElement("Name", Name));
			}

			if (!string.IsNullOrEmpty(Description))
			{
				element.Add(new XElement("Description", Description));
			}

			if (GraphicConfig != null)
			{
				element.Add(GraphicConfig.ToXElement("GraphicConfig"));
			}

			return element;
		}

		/// <summary>
		///     Load from <see cref="XElement"/>
		/// </summary>
		public virtual void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			// Absent elements keep the current value instead of clearing it, so defaults set by a
			// constructor survive loading.
			Name = (string)element.Element("Name") ?? Name;
			Description = (string)element.Element("Description") ?? Description;
			
			if (GraphicConfig != null)
			{
				GraphicConfig.FromXElement(element.Element("GraphicConfig"));
			}
		}

		/// <summary>
		///     Create element containing attributes Id and Name set to those of the specified beacon
		/// </summary>
		public XElement ToIdXElement(XName name)
		{
			return new XElement(name,
				new XAttribute("Id", Id),
				new XAttribute("Name", Name ?? string.Empty));
		}

		/// <summary>
		///     Get the beacon ID from the specified element.
		/// </summary>
		public static Guid IdFromIdXElement(XElement idXElement)
		{
			// Throws if the Id attribute is missing or not a Guid.
			return (Guid)idXElement.Attribute("Id");
		}

		/// <summary>
		///     Raised upon changes to the beacon. This event reference count should be reduced before disposing.
		/// </summary>
		public event EventHandler<EventArgs> Changed;

		/// <summary>
		///     Notify that something interested in this type has changed
		/// </summary>
		public void NotifyChanged()
		{
			var handler = Changed;
			
			if (handler != null)
			{
				// Handler exceptions are swallowed so one failing subscriber cannot break the
				// beacon that raised the event.
				try
				{
					handler(this, EventArgs.Empty);
				}
				catch
				{
				}
			}
		}
		
		protected virtual void HandleAddressChanged(string newAddress)
		{
		}
	}
}
