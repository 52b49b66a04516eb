/*
 * Describes how a map object is drawn in 2D, by default shape, outline from dimensions, symbol
 * only, vector file or raster image, together with the settings for each source. It supports deep
 * copying, XML round-tripping and member-wise equality. ObjectGraphics2D uses the equality to skip
 * updates that change nothing.
 */
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Visualizations;
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps
{
    public class ObjectGraphics2DConfig : IEquatable<ObjectGraphics2DConfig>
    {
        public ObjectGraphics2DConfig()
        {
            GraphicsOption2D = GraphicsOption2D.Default;
            OutlineConfig = new LineGraphicConfig();
            OutlineFromDimensions = new OutlineFromDimensions();
            VisualObject = new VectorObject();
            RasterObject = new RasterObject();
        }

        /// <summary>
        /// Each sub-setting is created as a new object through its own copy constructor.
        /// </summary>
        public ObjectGraphics2DConfig(ObjectGraphics2DConfig other)
        {
            GraphicsOption2D = other.GraphicsOption2D;
            OutlineConfig = new LineGraphicConfig(other.OutlineConfig);
            OutlineFromDimensions = new OutlineFromDimensions(other.OutlineFromDimensions);
            VisualObject = new VectorObject(other.VisualObject);
            RasterObject = new RasterObject(other.RasterObject);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("GraphicsOption", GraphicsOption2D),
                OutlineConfig.ToXElement(nameof(OutlineConfig)),
                OutlineFromDimensions.ToXElement(nameof(OutlineFromDimensions)),
                VisualObject.ToXElement("VectorObject"),
                RasterObject.ToXElement(nameof(RasterObject))
            );
        }

        public void FromXElement(XElement element)
        {
            if (element is null) { return; }
            // The current option is passed as the fallback. The sub-settings below are updated in
            // place, not replaced.
            GraphicsOption2D = element.GetElementValue("GraphicsOption", GraphicsOption2D);
            OutlineConfig.FromXElement(element.Element(nameof(OutlineConfig)));
            OutlineFromDimensions.FromXElement(element.Element(nameof(OutlineFromDimensions)));
            VisualObject.FromXElement(element.Element("VectorObject"));
            RasterObject.FromXElement(element.Element(nameof(RasterObject)));
        }


        public GraphicsOption2D GraphicsOption2D { get; set; }
        public LineGraphicConfig OutlineConfig { get; set; }
        public OutlineFromDimensions OutlineFromDimensions { get; set; }
        public VectorObject VisualObject { get; set; }
        public RasterObject RasterObject { get; set; }

        /// <summary>
        /// SymbolOnly, Visual, Default and Dimensions never report a raster, and Raster reports one
        /// only with a non-empty file name.
        /// </summary>
        public bool HasRaster => GraphicsOption2D == GraphicsOption2D.Raster && RasterObject.FileName != string.Empty;

        public bool HasVector
        {
            get
            {
                // Default and Dimensions always count as vector, and CreateCadEntities reads no
                // file for them. Visual counts only once a file name is set. Raster and SymbolOnly
                // never count.
                return GraphicsOption2D == GraphicsOption2D.Dimensions || GraphicsOption2D == GraphicsOption2D.Default
                     || (GraphicsOption2D ==  GraphicsOption2D.Visual && VisualObject.FileName != string.Empty);
            }
        }

        /// <summary>
        /// Two configs are equal when the option and all four sub-settings compare equal through
        /// their own Equals.
        /// </summary>
        public bool Equals(ObjectGraphics2DConfig other)
        {
            if (other is null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }

            return GraphicsOption2D == other.GraphicsOption2D
                   && OutlineConfig.Equals(other.OutlineConfig)
                   && OutlineFromDimensions.Equals(other.OutlineFromDimensions)
                   && VisualObject.Equals(other.VisualObject)
                   && RasterObject.Equals(other.RasterObject);
        }
    }
}
