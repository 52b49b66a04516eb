using System;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Maps;

namespace ElleVo.Acoustics.Models
{
	/// <summary>
	///     Describes settings for a graphic presentation on a map
	/// </summary>
	public class GraphicConfig : IEquatable<GraphicConfig>
	{
		/// <summary>
		///     Initialze a <see cref="GraphicConfig"/> object
		/// </summary>
		public GraphicConfig()
		{
			// Each new config gets a random bright blue so beacons added together are told apart
			// on the map; symbol and text share that color.
			var color = RandomColor.GetColor(ColorScheme.Blue, Luminosity.Bright);
			
			SymbolConfig = new SymbolGraphicConfig
			{
				Color = color,
				Symbol = EntitySymbolType.DiamondMarker
			};
			
			TextConfig = new TextGraphicConfig
			{
				Foreground = color
			};
		}

		/// <summary>
		///     Copy constructor
		/// </summary>
		public GraphicConfig(GraphicConfig other)
		{
			// Deep copies the sub-configs so edits to the copy never alter the source object.
			SymbolConfig = new SymbolGraphicConfig(other.SymbolConfig);
			TextConfig = new TextGraphicConfig(other.TextConfig);
		}

		/// <summary>
		///     Configuration for the target's symbol
		/// </summary>
		public SymbolGraphicConfig SymbolConfig { get; set; }

		/// <summary>
		///     Configuration for the target's text
		/// </summary>
		public TextGraphicConfig TextConfig { get; set; }

		/// <summary>
		///     Load settings from <see cref="XElement"/>
		/// </summary>
		public void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}
			
			// Missing child elements are passed on as null; the sub-config loaders receive them
			// unchanged.
			SymbolConfig.FromXElement(element.Element("SymbolConfig"));
			TextConfig.FromXElement(element.Element("TextConfig"));
		}

		/// <summary>
		///     Save settings to <see cref="XElement"/>
		/// </summary>
		public XElement ToXElement(XName name)
		{
			return new XElement
			(
				name,
				SymbolConfig.ToXElement("SymbolConfig"),
				TextConfig.ToXElement("TextConfig")
			);
		}

		public bool Equals(GraphicConfig other)
		{
			if (other == null)
			{
				return false;
			}
			
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Equality is by value of both sub-configs, not by reference.
			return SymbolConfig.Equals(other.SymbolConfig) && TextConfig.Equals(other.TextConfig);
		}
	}
}
