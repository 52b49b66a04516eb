/*
 * Base for layer styles. It pairs a vector style and a label style with the layer data the style
 * works against. WithGisLayerData stores that data and then calls OnGisLayerDataUpdated, which
 * subclasses override to react.
 */
using System;
using System.Xml.Linq;
using ElleVo.Gis.Layers;

namespace ElleVo.Gis.Symbology
{
    internal abstract class LayerStyle : IEquatable<LayerStyle>
    {
        protected LayerStyle()
        {
            // One random color feeds both styles, so a new layer's shapes and labels start in the
            // same color.
            var color = DisplayHelpers.GetRandomColor();
            VectorStyle = new VectorStyle(color);
            LabelStyle = new LabelStyle(color);
        }

        protected LayerStyle(LayerStyle other)
        {
            VectorStyle = new VectorStyle(other.VectorStyle);
            LabelStyle = new LabelStyle(other.LabelStyle);
            // Layer data is shared by reference, while both styles are copied into new objects.
            LayerData = other.LayerData;
        }

        public LayerStyle WithGisLayerData(IGisLayerData layerData)
        {
            LayerData = layerData;
            OnGisLayerDataUpdated();
            return this;
        }

        protected virtual void OnGisLayerDataUpdated()
        {
        }

        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(
                name,
                new XAttribute("Type", GetType().Name),
                VectorStyle.ToXElement("VectorStyle"),
                LabelStyle.ToXElement("LabelStyle"));

            return element;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            VectorStyle.FromXElement(element.Element("VectorStyle"));
            LabelStyle.FromXElement(element.Element("LabelStyle"));
        }

        public IGisLayerData LayerData { get; private set; }

        public VectorStyle VectorStyle { get; set; }

        public LabelStyle LabelStyle { get; set; }

        public bool Equals(LayerStyle other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // LayerData is not compared.
            return
                other.VectorStyle.Equals(VectorStyle) &&
                other.LabelStyle.Equals(LabelStyle);
        }
    }
}
