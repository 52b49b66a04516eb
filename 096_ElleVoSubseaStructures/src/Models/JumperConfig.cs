/*
 * Holds a jumper definition: name, group, description, connector height and diameter, bend radius
 * and an ordered list of coordinates. Instances are built in four ways: from XML through
 * FromXElement, from a JumperDto, by copying another JumperConfig, or empty. ToXElement writes
 * every field as a child element, with the coordinates under a Coordinates wrapper. Equality
 * compares every field plus the coordinate sequence in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Structures;

namespace ElleVo.SubseaStructures.Models
{
	public partial class JumperConfig: IEquatable<JumperConfig>
	{
		public static JumperConfig Create (XElement element)
		{
			// A null element gives null rather than throwing, so a lookup that finds no child
			// element can be passed straight in.
			if (element == null)
			{
				return null;
			}

			JumperConfig result = new JumperConfig();
			result.FromXElement( element);
			return result;
		}

		public static JumperConfig Create (JumperDto other)
		{
			// A null DTO also maps to null. Otherwise each DTO coordinate is wrapped in a new
			// CompoundGeo2D.
			return other == null
				? null
				: new JumperConfig
				  {
					  Id = other.Id,
					  Name = other.Name,
					  Group = other.Group,
					  Description = other.Description,
					  PressureConnectorHeight = other.PressureConnectorHeight,
					  PressureConnectorDiameter = other.PressureConnectorDiameter,
					  BendRadius = other.BendRadius,
					  Coordinates = other.Coordinates.Select( i => new CompoundGeo2D( i)).ToList()
				  };
		}

		/// <summary>
		/// Coordinates starts as an empty list here until it is set or read.
		/// </summary>
		public JumperConfig()
		{
			// Each new config gets a fresh Id and empty, non-null values, so ToXElement and Equals
			// can run without further setup.
			Id = Guid.NewGuid();
			Coordinates = new List<CompoundGeo2D>();
			Name = string.Empty;
			Group = string.Empty;
			Description = string.Empty;
			PressureConnectorHeight = Length.Empty;
			PressureConnectorDiameter = Length.Empty;
			BendRadius = Length.Empty;
		}

		public JumperConfig( JumperConfig other)
		{
			Id = other.Id;
			Name = other.Name;
			Description = other.Description;
			Group = other.Group;
			PressureConnectorHeight = other.PressureConnectorHeight;
			PressureConnectorDiameter = other.PressureConnectorDiameter;
			BendRadius = other.BendRadius;
			// Builds a new list of new CompoundGeo2D objects, so replacing the copy's list leaves
			// the source untouched.
			Coordinates = other.Coordinates.Select( i => new CompoundGeo2D( i)).ToList();
		}

		public XElement ToXElement( XName name)
		{
			// Unlike the placed-item classes, every field here, Id included, is written as a child
			// element rather than an attribute.
			XElement element = new XElement( name,
				new XElement("Id", Id),
				new XElement("Name", Name),
				new XElement("Description", Description),
				new XElement("Group", Group),
				PressureConnectorHeight.ToXElement( "PressureConnectorHeight"),
				PressureConnectorDiameter.ToXElement( "PressureConnectorDiameter"),
				BendRadius.ToXElement( "BendRadius"));
			// Points are written in list order as Coordinate elements; an empty list still writes
			// an empty Coordinates element.
			XElement coordinates = new XElement( "Coordinates");
			foreach ( CompoundGeo2D point in Coordinates)
			{
				coordinates.Add( point.ToXElement( "Coordinate"));
			}
			element.Add( coordinates);
			return element;
		}

		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Group { get; set; }
		public Length BendRadius { get; set; }
		public Length PressureConnectorHeight { get; set; }
		public Length PressureConnectorDiameter { get; set; }
		/// <summary>
		/// Exposed read-only, so changing the points means assigning a whole new list.
		/// </summary>
		public IReadOnlyList<CompoundGeo2D> Coordinates { get; set; }

		public bool Equals( JumperConfig other)
		{
			if ( other == null)
			{
				return false;
			}

			if ( ReferenceEquals( this, other))
			{
				return true;
			}

			// Length values are compared with ==, and coordinates are compared pairwise in order.
			// The same points in a different order therefore make two configs unequal.
			return Id.Equals( other.Id) && Name == other.Name && Description == other.Description && Group == other.Group
			       && PressureConnectorHeight == other.PressureConnectorHeight
			       && PressureConnectorDiameter == other.PressureConnectorDiameter && BendRadius == other.BendRadius
			       && Coordinates.SequenceEqual( other.Coordinates);
		}
	}
}
