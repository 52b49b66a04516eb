/*
 * Loads a jumper configuration from an XML element: identity and text fields, three lengths, and
 * an optional coordinate list built by CompoundGeo2D.Create.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.SubseaStructures.Models
{
	public partial class JumperConfig
	{
		/// <summary>
		/// Reads what ToXElement writes; a missing element keeps the current value.
		/// </summary>
		public void FromXElement( XElement element)
		{
			// The Guid? cast gives null for an absent element, so the existing Id stays; malformed
			// content throws.
			Id = (Guid?)element.Element("Id") ?? Id;
			Name = element.GetElementValue("Name", Name);
			Description = element.GetElementValue("Description", Description);
			Group = element.GetElementValue("Group", Group);
			// The three lengths are rebuilt from their elements with no fallback to the current
			// value here.
			PressureConnectorHeight = new Length( element.Element("PressureConnectorHeight"));
			PressureConnectorDiameter = new Length( element.Element("PressureConnectorDiameter"));
			BendRadius = new Length( element.Element("BendRadius"));
			XElement coordinates = element.Element("Coordinates");
			if (coordinates != null)
			{
				// A present Coordinates element replaces the whole list, so an empty one yields
				// zero points.
				Coordinates = coordinates.Elements("Coordinate").Select( i => CompoundGeo2D.Create( i)).ToList();
			}
		}
	}
}
