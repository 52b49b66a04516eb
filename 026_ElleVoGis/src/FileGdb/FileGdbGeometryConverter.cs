using System;
using System.Collections.Generic;
using System.IO;
using Esri.FileGDB;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;

namespace ElleVo.Gis.FileGdb.Converter;

/// <summary>
/// Converts a row's shape buffer into a NetTopologySuite geometry (x and y only). Points,
/// multipoints, polylines and polygons are read, with their Z, M and general variants; other
/// shapes, and empty buffers, give null.
/// </summary>
internal static class FileGdbGeometryConverter
{
    private static readonly GeometryFactory Factory = new GeometryFactory();

    public static Geometry ToGeometry(ShapeBuffer shapeBuffer)
    {
        byte[] bytes = shapeBuffer?.shapeBuffer;
        if (bytes == null || bytes.Length < 4)
        {
            return null;
        }

        int length = shapeBuffer.inUseLength > 0 ? Math.Min(shapeBuffer.inUseLength, bytes.Length) : bytes.Length;
        using var reader = new BinaryReader(new MemoryStream(bytes, 0, length));
        // The low byte holds the basic type; a general type keeps its flags in the high bits.
        int shapeType = reader.ReadInt32() & 0xFF;
        switch (shapeType)
        {
            case 1: case 9: case 11: case 21: case 52:
                return Factory.CreatePoint(ReadCoordinate(reader));
            case 8: case 18: case 20: case 28: case 53:
                SkipBox(reader);
                return Factory.CreateMultiPointFromCoords(ReadCoordinates(reader, reader.ReadInt32()));
            case 3: case 10: case 13: case 23: case 50:
                return Factory.CreateMultiLineString(Array.ConvertAll(ReadParts(reader), Factory.CreateLineString));
            case 5: case 15: case 19: case 25: case 51:
                return ToPolygon(ReadParts(reader));
            default:
                return null;
        }
    }

    private static Coordinate ReadCoordinate(BinaryReader reader) => new Coordinate(reader.ReadDouble(), reader.ReadDouble());

    private static Coordinate[] ReadCoordinates(BinaryReader reader, int count)
    {
        var coordinates = new Coordinate[count];
        for (int i = 0; i < count; i++)
        {
            coordinates[i] = ReadCoordinate(reader);
        }

        return coordinates;
    }

    private static void SkipBox(BinaryReader reader) => reader.ReadBytes(4 * sizeof(double));

    /// <summary>
    /// Reads box, part and point counts, part starts and points, and splits the points into parts.
    /// </summary>
    private static Coordinate[][] ReadParts(BinaryReader reader)
    {
        SkipBox(reader);
        int numParts = reader.ReadInt32();
        int numPoints = reader.ReadInt32();
        var starts = new int[numParts];
        for (int i = 0; i < numParts; i++)
        {
            starts[i] = reader.ReadInt32();
        }

        Coordinate[] points = ReadCoordinates(reader, numPoints);
        var parts = new Coordinate[numParts][];
        for (int i = 0; i < numParts; i++)
        {
            int end = i + 1 < numParts ? starts[i + 1] : numPoints;
            parts[i] = new Coordinate[end - starts[i]];
            Array.Copy(points, starts[i], parts[i], 0, parts[i].Length);
        }

        return parts;
    }

    /// <summary>
    /// Outer rings run clockwise and holes counter-clockwise; each hole belongs to the outer ring
    /// before it.
    /// </summary>
    private static Geometry ToPolygon(Coordinate[][] rings)
    {
        var polygons = new List<Polygon>();
        LinearRing shell = null;
        var holes = new List<LinearRing>();
        foreach (Coordinate[] ring in rings)
        {
            if (ring.Length < 4)
            {
                continue;
            }

            LinearRing linearRing = Factory.CreateLinearRing(ring);
            if (!Orientation.IsCCW(ring) || shell == null)
            {
                if (shell != null)
                {
                    polygons.Add(Factory.CreatePolygon(shell, holes.ToArray()));
                }

                shell = linearRing;
                holes.Clear();
            }
            else
            {
                holes.Add(linearRing);
            }
        }

        if (shell != null)
        {
            polygons.Add(Factory.CreatePolygon(shell, holes.ToArray()));
        }

        return polygons.Count == 1 ? polygons[0] : Factory.CreateMultiPolygon(polygons.ToArray());
    }
}
