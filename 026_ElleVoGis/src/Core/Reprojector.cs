/*
 * Wraps a coordinate conversion function with the source and target CRS codes it was built for,
 * and applies it to one coordinate or element by element to an array.
 */
using System;
using NetTopologySuite.Geometries;

namespace ElleVo.Gis.Core
{
    internal class Reprojector : IReprojector
    {
        private readonly Func<Coordinate, Coordinate> reprojectFunc;

        public Reprojector(Func<Coordinate, Coordinate> func, int sourceId, int targetId)
        {
            reprojectFunc = func;
            SourceCrsId = sourceId;
            TargetCrsId = targetId;
        }

        public int SourceCrsId { get; protected set; }

        public int TargetCrsId { get; protected set; }

        public Coordinate Reproject(Coordinate coordinate)
        {
            return reprojectFunc.Invoke(coordinate);
        }

        public Coordinate[] Reproject(Coordinate[] coordinates)
        {
            // A new array of equal length is filled, so the input array is not written, and an
            // empty input yields an empty array.
            var resultArray = new Coordinate[coordinates.Length];
            for (var i = 0; i < coordinates.Length; i++)
            {
                resultArray[i] = reprojectFunc.Invoke(coordinates[i]);
            }

            return resultArray;
        }
    }
}
