using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Path = System.Windows.Shapes.Path;

namespace ElleVo.Common.GeometrySupport
{
    /// <summary>
    /// Reads a 2D outline from a file into a geometry in the file's own coordinates: an ESRI
    /// shapefile's polylines and polygons, or the geometry that a XAML file holds.
    /// </summary>
    public static class GeometryShape
    {
        private const int ShapefileCode = 9994;

        /// <summary>
        /// One figure per part of every polyline and polygon record (Z and M variants included);
        /// polygon rings are closed and filled. Point records add nothing to an outline.
        /// </summary>
        public static Geometry LoadShape(string fileName)
        {
            var geometry = new PathGeometry();

            using (var reader = new BinaryReader(File.OpenRead(fileName)))
            {
                if (ReadInt32BigEndian(reader) != ShapefileCode)
                {
                    throw new InvalidDataException($"{fileName} is not a shapefile.");
                }

                // The rest of the 100-byte header (lengths, version, type, bounding box) is not needed.
                reader.BaseStream.Seek(100, SeekOrigin.Begin);

                while (reader.BaseStream.Length - reader.BaseStream.Position >= 8)
                {
                    ReadInt32BigEndian(reader); // record number
                    var contentBytes = ReadInt32BigEndian(reader) * 2L;
                    var recordEnd = reader.BaseStream.Position + contentBytes;

                    var shapeType = reader.ReadInt32();
                    switch (shapeType)
                    {
                        case 3:  // PolyLine
                        case 13: // PolyLineZ
                        case 23: // PolyLineM
                            ReadParts(reader, geometry, false);
                            break;
                        case 5:  // Polygon
                        case 15: // PolygonZ
                        case 25: // PolygonM
                            ReadParts(reader, geometry, true);
                            break;
                    }

                    reader.BaseStream.Seek(recordEnd, SeekOrigin.Begin);
                }
            }

            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// The geometry of a XAML file: a Geometry itself, a Path's data, a drawing's geometry, or
        /// the geometries of the paths and drawings that a panel holds, grouped.
        /// </summary>
        public static Geometry LoadXaml(string fileName)
        {
            object content;
            using (var stream = File.OpenRead(fileName))
            {
                content = XamlReader.Load(stream);
            }

            var geometries = new List<Geometry>();
            Collect(content, geometries);

            if (geometries.Count == 0)
            {
                throw new InvalidDataException($"{fileName} holds no geometry.");
            }

            if (geometries.Count == 1)
            {
                return geometries[0];
            }

            var group = new GeometryGroup();
            foreach (var item in geometries)
            {
                group.Children.Add(item);
            }

            return group;
        }

        /// <summary>
        /// The vehicles of a WinFrog vehicle file. Its layout is not known to this program, so
        /// such a file is refused.
        /// </summary>
        public static IReadOnlyList<string> SelectVehVehicle(string fileName)
        {
            throw new NotSupportedException($"WinFrog vehicle files cannot be read: {fileName}.");
        }

        /// <summary>
        /// The outline of the vehicles of a WinFrog vehicle file; refused as SelectVehVehicle is.
        /// </summary>
        public static Geometry LoadVeh(string fileName, IReadOnlyList<string> vehicles)
        {
            throw new NotSupportedException($"WinFrog vehicle files cannot be read: {fileName}.");
        }

        private static void ReadParts(BinaryReader reader, PathGeometry geometry, bool closed)
        {
            reader.ReadBytes(32); // bounding box
            var partCount = reader.ReadInt32();
            var pointCount = reader.ReadInt32();

            var partStarts = new int[partCount];
            for (int i = 0; i < partCount; i++)
            {
                partStarts[i] = reader.ReadInt32();
            }

            var points = new Point[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                points[i] = new Point(reader.ReadDouble(), reader.ReadDouble());
            }

            for (int part = 0; part < partCount; part++)
            {
                var start = partStarts[part];
                var end = part + 1 < partCount ? partStarts[part + 1] : pointCount;
                if (end - start < 2)
                {
                    continue;
                }

                var figure = new PathFigure { StartPoint = points[start], IsClosed = closed, IsFilled = closed };
                var segment = new PolyLineSegment();
                for (int i = start + 1; i < end; i++)
                {
                    segment.Points.Add(points[i]);
                }

                figure.Segments.Add(segment);
                geometry.Figures.Add(figure);
            }
        }

        private static void Collect(object content, List<Geometry> geometries)
        {
            switch (content)
            {
                case Geometry geometry:
                    geometries.Add(geometry);
                    break;
                case Path path when path.Data != null:
                    geometries.Add(path.Data);
                    break;
                case GeometryDrawing drawing when drawing.Geometry != null:
                    geometries.Add(drawing.Geometry);
                    break;
                case DrawingGroup drawingGroup:
                    foreach (var child in drawingGroup.Children)
                    {
                        Collect(child, geometries);
                    }
                    break;
                case DrawingImage drawingImage:
                    Collect(drawingImage.Drawing, geometries);
                    break;
                case Panel panel:
                    foreach (var child in panel.Children)
                    {
                        Collect(child, geometries);
                    }
                    break;
                case ContentControl contentControl:
                    Collect(contentControl.Content, geometries);
                    break;
                case Decorator decorator:
                    Collect(decorator.Child, geometries);
                    break;
                case ResourceDictionary dictionary:
                    foreach (var value in dictionary.Values)
                    {
                        Collect(value, geometries);
                    }
                    break;
            }
        }

        private static int ReadInt32BigEndian(BinaryReader reader)
        {
            var bytes = reader.ReadBytes(4);
            if (bytes.Length < 4)
            {
                throw new EndOfStreamException();
            }

            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }
    }
}
