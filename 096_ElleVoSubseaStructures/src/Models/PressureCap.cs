/*
 * Reads and writes a placed pressure cap as XML: attributes carry identity, and child elements
 * carry projected position, elevation and heading. PressureCapFactory builds Max8, Max14, LTIPC or
 * a plain PressureCap from the Type attribute, then fills the remaining fields through
 * FromXElement. An empty RowVersion doubles as the IsUpdated flag. Update copies another cap's
 * values and then raises Changed through the application dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.SubseaStructures.Models
{
	/// <summary>
	/// Builds the PressureCap subtype named by the Type attribute, or a base PressureCap when the
	/// type is not known.
	/// </summary>
	public static class PressureCapFactory
	{
		public static PressureCap Create (XElement element)
		{
			// The explicit Guid cast throws when Id is missing. Type is read with a string cast,
			// so a missing Type gives null and falls through to the base class.
			Guid id = (Guid) element.Attribute ("Id");
			string type = (string) element.Attribute ("Type");
			PressureCap pressureCap =
				type == nameof( Max8) ? new Max8( id) :
				type == nameof( Max14) ? new Max14( id) :
				type == nameof( LTIPC) ? new LTIPC( id) :
				new PressureCap( id);
			// The chosen class decides what ToXElement writes back. For example, an element with
			// Type "Max20" loads as PressureCap and is saved with Type "PressureCap".
			pressureCap.FromXElement( element);
			return pressureCap;
		}
	}

	public class PressureCap: IUniqueName, IXSerializable
	{
		// UniqueName interface
		public Guid Id { get; protected set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string RowVersion { get; set; }

		// update state
		public bool IsUpdated
		{
			// True for a null or empty RowVersion. Setting true clears RowVersion, and setting
			// false does nothing.
			get => string.IsNullOrEmpty( RowVersion);
			set
			{
				if (value)
				{
					RowVersion = string.Empty;
				}
			}
		}

		// placement
		public Projected2D Projected2D { get; set; }
		public Length Elevation { get; set; }
		public Length Depth => Elevation.Inverse();
		public Angle Heading { get; set; }

		// computed placement
		public Point3D Point3DWorking
		{
			get
			{
				Point point = Projected2D.ToPoint();
				// X and Y come from the projected position and Z from Elevation.ElevationValue, so
				// an Invalid placement flows straight into the point.
				return new Point3D( point.X, point.Y, Elevation.ElevationValue);
			}
		}

		// bounding box for the structure
		public Rect3D Bounds { get; set; }


		// constructor, factories

		public PressureCap( Guid id)
		{
			Id = id;
			// Position and elevation start as Invalid and heading as Empty until they are assigned
			// or loaded.
			Name = Description = string.Empty;
			Projected2D = Projected2D.Invalid;
			Elevation = Length.Invalid;
			Heading = Angle.Empty;
		}

		public PressureCap() : this(Guid.NewGuid())
		{}

		#region Serialization

		public virtual XElement ToXElement( XName name)
		{
			// The runtime class name is written as Type, which is what PressureCapFactory matches
			// on when reading.
			XElement element = new XElement( name,
				new XAttribute( "Type", GetType().Name),
				new XAttribute( "Id", Id),
				new XAttribute( "Name", Name));

			if (!String.IsNullOrEmpty( Description))
			{
				element.Add( new XAttribute( "Description", Description));
			}

			// An empty RowVersion is left out, and reading it back yields empty again, so the
			// round trip keeps IsUpdated true.
			if (!String.IsNullOrEmpty( RowVersion))
			{
				element.Add( new XAttribute( "RowVersion", RowVersion));
			}

			element.Add( Projected2D.ToXElement( "Projected2D"));
			element.Add( Elevation.ToXElement( "Elevation"));
			element.Add( Heading.ToXElement( "Heading"));
			return element;
		}
		
		public virtual void FromXElement( XElement element)
		{
			// A missing Name becomes "n/a". Description may come from either an attribute or a
			// child element, with the attribute winning.
			Name = ( string) element.Attribute( "Name") ?? "n/a";
			Description = ( string) element.Attribute( "Description") ?? ( string) element.Element( "Description") ?? string.Empty;
			RowVersion = element.GetAttributeValue( "RowVersion", string.Empty);
			Projected2D = new Projected2D( element.Element( "Projected2D"));
			Elevation = new Length( element.Element( "Elevation"));
			Heading = new Angle( element.Element( "Heading"));
		}

		#endregion

		#region Editing

		/// <summary>
		/// Copies everything except Id and Bounds, then raises Changed once after all fields are
		/// set.
		/// </summary>
		internal void Update( PressureCap item)
		{
			Name = item.Name;
			Description = item.Description;
			RowVersion = item.RowVersion;
			Projected2D = item.Projected2D;
			Elevation = item.Elevation;
			Heading = item.Heading;
			NotifyChanged();
		}

		#endregion

		#region Update notification

		public event EventHandler<EventArgs> Changed;

		internal void NotifyChanged()
		{
			// The handler is looked up inside the dispatched callback, and any exception from
			// raising it is caught and dropped there.
			System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking( () =>
			{
				EventHandler<EventArgs> handler = Changed;
				try
				{
					handler( this, EventArgs.Empty);
				}
				catch {}
			});
		}

		#endregion
	}


	/// <summary>
	/// Max8, Max14 and LTIPC add no fields; each exists so the Type name survives a save and
	/// reload.
	/// </summary>
	public class Max8: PressureCap
	{
		public Max8( Guid id) : base( id)
		{}
	}
	public class Max14: PressureCap
	{
		public Max14( Guid id) : base( id)
		{}
	}
	public class LTIPC: PressureCap
	{
		public LTIPC( Guid id) : base( id)
		{}
	}
}
