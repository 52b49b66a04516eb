/*
 * Holds two input settings: whether to use the message time, and a latency. The class can copy
 * them and can write them to and read them back from XML. Equality is by value, with a matching
 * hash code, so two instances with the same settings compare equal.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Dams
{
	/// <summary>
	/// Settings of the DAMS input; equality is by value so the dialog can detect edits.
	/// </summary>
	public class DamsInputConfig : IEquatable<DamsInputConfig>
	{
		public DamsInputConfig()
		{
			UseMessageTime = false;
			Latency = TimeSpan.Zero;
		}

		public DamsInputConfig( DamsInputConfig other )
		{
			UseMessageTime = other.UseMessageTime;
			Latency = other.Latency;
		}

		public bool UseMessageTime { get; set; }

		public TimeSpan Latency { get; set; }

		public XElement ToXElement( XName name )
		{
			// XElement writes the TimeSpan in its XML duration form, such as PT1.5S, and the
			// TimeSpan? cast in FromXElement reads that form back.
			return new XElement( name,
				new XElement( "UseMessageTime", UseMessageTime ),
				new XElement( "Latency", Latency ) );
		}

		/// <summary>
		/// A missing element keeps its current value.
		/// </summary>
		public void FromXElement( XElement element )
		{
			if ( element == null ) { return; }
			// Each nullable cast gives null for a missing child element, so ?? keeps the current
			// value. A present element with text that cannot be parsed throws FormatException.
			UseMessageTime = (bool?)element.Element( "UseMessageTime" ) ?? UseMessageTime;
			Latency = (TimeSpan?)element.Element( "Latency" ) ?? Latency;
		}

		public bool Equals( DamsInputConfig other )
		{
			if ( ReferenceEquals( null, other ) ) return false;
			if ( ReferenceEquals( this, other ) ) return true;
			return UseMessageTime == other.UseMessageTime && Latency.Equals( other.Latency );
		}

		public override bool Equals( object obj )
		{
			return Equals( obj as DamsInputConfig );
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The multiply by 397 spreads the bool's hash before the XOR. unchecked lets the
				// product wrap instead of throwing.
				return ( UseMessageTime.GetHashCode() * 397 ) ^ Latency.GetHashCode();
			}
		}
	}
}
