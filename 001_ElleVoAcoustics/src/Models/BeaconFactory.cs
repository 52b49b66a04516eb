using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Acoustics.Models
{
	/// <summary>
	///     A static class that provides methods to create a beacon of Derived Type.
	/// </summary>
	public static class BeaconFactory
	{
		/// <summary>
		///     Create a beacon from an XElllement, using the Type attribute to determine which
		///     Derived Type of Beacon to create.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static Beacon CreateFromXElement(XElement element)
		{
            // A missing element or Type attribute yields null rather than an exception; callers
            // skip null results.
            if (element == null || element.Attribute("Type") == null)
            {
                return null;
            }

            string type = (string)element.Attribute("Type");

            // The explicit Guid conversion throws if the Id element is missing or not a valid
            // Guid, so a Type without an Id fails here.
            System.Guid id = (System.Guid)element.Element("Id");

            // Both the spaced display name and the compact form are accepted so either spelling in
            // saved files loads.
            switch (type)
			{
				case "Compatt 6":
				case "Compatt6":
				{
					Compatt6 beacon = new Compatt6(id);

					beacon.FromXElement(element);

					return beacon;
				}

				case "DPTi 6":
				case "DPTi6":
				{
					DPTi6 beacon = new DPTi6(id);

					beacon.FromXElement(element);

					return beacon;
				}

				case "Marker 6":
				case "Marker6":
				{
					Marker6 beacon = new Marker6(id);

					beacon.FromXElement(element);

					return beacon;
				}

				case "Compatt 5":
				case "Compatt5":
				{
					Compatt5 beacon = new Compatt5(id);

					beacon.FromXElement(element);

					return beacon;
				}

				case "HPR":
				{
					HprBeacon beacon = new HprBeacon(id);

					beacon.FromXElement(element);

					return beacon;
				}

				case "SST":
				{
					SstBeacon beacon = new SstBeacon(id);

					beacon.FromXElement(element);

					return beacon;
				}

				case "WSM":
				{
					WsmBeacon beacon = new WsmBeacon(id);

					beacon.FromXElement(element);

					return beacon;
				}

				// Generic USBL

				case "Generic USBL":
				case "GenericUsbl":
				{
					GenericUsblBeacon beacon = new GenericUsblBeacon(id);

					beacon.FromXElement(element);
					
					return beacon;
				}

				case "SST 6":
				{
					Sst6Beacon beacon = new Sst6Beacon(id);

					beacon.FromXElement(element);

					return beacon;
				}

				// Unrecognised type names yield null, and the loader skips them, so unknown
				// beacons are dropped from the list.
				default:
					return null;
			}
		}
	}
}
