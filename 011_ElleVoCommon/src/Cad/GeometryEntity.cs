/*
 * Wraps a ready-made WPF geometry as a CAD entity and returns it unchanged, without applying the
 * layer origin.
 */
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public class GeometryEntity:AutoCadEntity
    {
        public GeometryEntity(Geometry geometry)
        {
            Geometry = geometry;
        }

        public Geometry Geometry { get; }

        public double Thickness { get; set; }

        public override Geometry GetGeometry(System.Windows.Point layerOrigin)
        {
            return Geometry;
        }
    }
}
