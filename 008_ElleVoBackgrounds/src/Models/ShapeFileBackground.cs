/*
 * Reads a shape file into one CAD layer for the map. LoadFile runs ShapeFileReader, gathers
 * polyline entities from polyline, polyline Z and polygon records, skips other record types, then
 * builds a black, visible layer at the background's opacity, marks the file loaded and announces
 * the layer. The constructors pass a file name or a stored element to the base class.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Backgrounds.Readers;
using ElleVo.Common.Cad;
using ElleVo.Common.Helpers;

namespace ElleVo.Backgrounds.Models
{
    /// <summary>
    /// A background drawn from the lines and polygon outlines of a shape file, held as one CAD
    /// layer (y negated for the map, as PolyLineRecord does).
    /// </summary>
    public class ShapeFileBackground : Background
    {
        public ShapeFileBackground(string fileName)
            : base(fileName)
        {
        }

        public ShapeFileBackground(XElement element)
            : base(element)
        {
        }

        /// <summary>
        /// The entities read from the file; null until LoadFile has read it.
        /// </summary>
        public CadLayer CadLayer { get; private set; }

        public override void LoadFile()
        {
            // A repeated call, or a file that does not exist, returns without reading, so CadLayer
            // keeps its value (null before the first load).
            if (IsFileLoaded || !File.Exists(FileName))
                return;

            var reader = new ShapeFileReader(FileName);
            reader.Load();

            var entities = new List<AutoCadEntity>();
            foreach (var shape in reader.Shapes)
            {
                switch (shape)
                {
                    case PolyLineRecord polyLine:
                        entities.AddRange(polyLine.PolylineEntities);
                        break;
                    case PolyLineZRecord polyLineZ:
                        entities.AddRange(polyLineZ.PolylineEntities);
                        break;
                    case PolygonRecord polygon:
                        // Rings with fewer than two points are dropped; each other ring becomes
                        // one entity with y negated, e.g. (3, 5) becomes (3, -5).
                        entities.AddRange(polygon.PolylineCollection
                            .Where(ring => ring.Count > 1)
                            .Select(ring => new PolylineEntity(ring.Select(p => new Point(p.X, -p.Y)).ToList(), true)));
                        break;
                }
            }

            CadLayer = new CadLayer(entities)
            {
                Id = GuidUtility.Create(Id, Name),
                Name = Name,
                Color = Colors.Black,
                DefaultColor = Colors.Black,
                Opacity = Opacity,
                DefaultOpacity = Opacity,
                Visibility = true,
            };
            // Set before the notification, so a handler that calls LoadFile again stops at the
            // guard.
            IsFileLoaded = true;
            NotifyLayerAdded(CadLayer);
        }
    }
}
