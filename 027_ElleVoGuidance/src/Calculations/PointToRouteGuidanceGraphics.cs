/*
 * Holds display settings for point-to-route guidance: two dotted polylines,
 * ReferenceToPCALineConfig and CorridorLineConfig, plus a corridor width. These are written to XML
 * and read back together with the settings kept by the base Graphics class.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Maps;
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Guidance.Calculations;

public class PointToRouteGuidanceGraphics : Graphics
{
	public PointToRouteGuidanceGraphics()
		: base(RandomColor.GetColor(ColorScheme.Random, Luminosity.Dark))
	{
		// Both polylines take LineConfig's colour, which comes from the random dark colour handed
		// to the base constructor, so they match the main line. They start hidden, 2 units thick,
		// with no text.
		Color color = LineConfig.Line.Color;
		ReferenceToPCALineConfig = new PolylineEntityConfig(color)
		{
			IsVisible = false
		};
		ReferenceToPCALineConfig.Line.Thickness = 2.0;
		ReferenceToPCALineConfig.Line.DashArray = DashStyles.Dot.Dashes.ToArray();
		ReferenceToPCALineConfig.Text.IsVisible = false;
		// The default width is 10 m, and FromXElement keeps it when the XML gives no width.
		CorridorWidth = Length.FromMetres(10.0);
		CorridorLineConfig = new PolylineEntityConfig(color)
		{
			IsVisible = false
		};
		CorridorLineConfig.Line.Thickness = 2.0;
		CorridorLineConfig.Line.DashArray = DashStyles.Dot.Dashes.ToArray();
		CorridorLineConfig.Text.IsVisible = false;
	}

	public PointToRouteGuidanceGraphics(PointToRouteGuidanceGraphics other)
	{
		// Each polyline config is copied through its own copy constructor rather than shared with
		// the source.
		ReferenceToPCALineConfig = new PolylineEntityConfig(other.ReferenceToPCALineConfig);
		CorridorLineConfig = new PolylineEntityConfig(other.CorridorLineConfig);
		CorridorWidth = other.CorridorWidth;
	}

	public override XElement ToXElement(XName name)
	{
		XElement xElement = base.ToXElement(name);
		// These element names must match the ones FromXElement reads.
		xElement.Add(ReferenceToPCALineConfig.ToXElement("RefToPCALineEntity"));
		xElement.Add(CorridorLineConfig.ToXElement("CorridorLineConfig"));
		xElement.Add(CorridorWidth.ToXElement("CorridorWidth"));
		return xElement;
	}

	public override void FromXElement(XElement element)
	{
		if (element == null)
		{
			return;
		}
		// Any exception ends loading silently, and settings read before the failure stay in place.
		try
		{
			ReferenceToPCALineConfig.FromXElement(element.Element("RefToPCALineEntity"));
			CorridorLineConfig.FromXElement(element.Element("CorridorLineConfig"));
			Length? length = (Length?)element.Element("CorridorWidth");
			// When the cast yields no value, the current width is kept instead of being reset.
			Length corridorWidth = (length.HasValue ? length.GetValueOrDefault() : CorridorWidth);
			CorridorWidth = corridorWidth;
			base.FromXElement(element);
		}
		catch
		{
		}
	}

	public PolylineEntityConfig ReferenceToPCALineConfig { get; protected set; }

	public Length CorridorWidth { get; set; }

	public PolylineEntityConfig CorridorLineConfig { get; protected set; }
}
