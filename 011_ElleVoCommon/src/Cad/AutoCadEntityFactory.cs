/*
 * Builds CAD entities and merges them into one WPF geometry. The shape helpers create a rectangle
 * centred on (0, 0) and a circle, each with a given thickness. AsGeometry asks each entity for its
 * geometry relative to one shared origin and groups the results.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public static class AutoCadEntityFactory
    {
        public static Geometry AsGeometry(this IEnumerable<AutoCadEntity> items,Point? origin=null)
        {
            // With no origin given, entities keep their own coordinates, since offsetting by (0,
            // 0) changes nothing.
            var originDef = origin ?? new Point(0, 0);
            var geometry = new GeometryGroup();
            foreach (var entity in items)
            {
                var entityGeometry = entity.GetGeometry(originDef);
                // Entities that return Geometry.Empty, such as a TextEntity with no text, add no
                // child to the group.
                if (entityGeometry != Geometry.Empty)
                {
                    geometry.Children.Add(entityGeometry);
                }
            }
            return geometry;
        }

        public static PolylineEntity CreateRectangle(double width, double height,
            double thickness)
        {
            // Corners run top-left, top-right, bottom-right, bottom-left around (0, 0); width 4
            // and height 2 give (-2, 1), (2, 1), (2, -1), (-2, -1).
            var lineEntity = new PolylineEntity(new[]
            {
                new Point
                {
                    X = -width / 2,
                    Y = height / 2

                },
                new Point
                {
                    X = width / 2,
                    Y = height / 2
                },
                new Point
                {
                    X = width / 2,
                    Y = -height / 2
                },
                new Point
                {
                    X = -width / 2,
                    Y = -height / 2
                },
            },true) { Thickness = thickness };
            return lineEntity;
        }

        public static AutoCadEntity CreateCircle( double x, double y, double radius,
            double thickness)
        {
            var lineEntity = CircleEntity.Create(x, y,radius );
            // Replaces the thickness of 1 that CircleEntity.Create sets.
            lineEntity.Thickness = thickness;
            return lineEntity;
        }

    }

}
