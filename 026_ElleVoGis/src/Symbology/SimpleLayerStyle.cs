/*
 * Layer style that adds nothing to the base except its two constructors.
 */
namespace ElleVo.Gis.Symbology
{
    internal class SimpleLayerStyle : LayerStyle
    {
        public SimpleLayerStyle()
        {
        }

        public SimpleLayerStyle(SimpleLayerStyle other)
            : base(other)
        {
        }
    }
}
