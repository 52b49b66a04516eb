/*
 * Extends the base layer config with a display Theme and a ShouldReduce flag, and chains to the
 * base class for copying, XML and equality.
 */
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.Gis.Core;
using ElleVo.Maps;
using NetTopologySuite.Geometries;

namespace ElleVo.Gis.Layers
{
	internal abstract class VectorGisLayerConfig : GisLayerConfig, System.IEquatable<VectorGisLayerConfig>
	{
		/// <summary>
		/// Only the parameterless constructor applies this static default, so changing it affects
		/// configs created afterwards but not copies.
		/// </summary>
		public static bool DefaultShouldReduce = true;
		protected VectorGisLayerConfig()
		{
			Theme = new Theme();
			ShouldReduce = DefaultShouldReduce;
		}

		protected VectorGisLayerConfig(VectorGisLayerConfig other)
			: base(other)
		{
			// Creates a separate Theme instance through its copy constructor instead of sharing
			// the source's instance.
			Theme = new Theme(other.Theme);
			ShouldReduce = other.ShouldReduce;
		}

		public Theme Theme { get; set; }
		public bool ShouldReduce { get; set; }

		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);

			element.Add(Theme.ToXElement("Theme"));
			element.Add(new XElement("ShouldReduce", ShouldReduce));
			

			return element;
		}

		public override void FromXElement(XElement element)
		{
			if (element == null) return;

			base.FromXElement(element);

			ShouldReduce = (bool?)element.Element("ShouldReduce") ?? ShouldReduce;
			// Theme.FromXElement is called even when no Theme child exists, and it receives null
			// in that case.
			Theme.FromXElement(element.Element("Theme"));
		}

		public bool Equals(VectorGisLayerConfig other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			return base.Equals(other) && ShouldReduce == other.ShouldReduce && Theme.Equals(other.Theme);
		}
	}
}
