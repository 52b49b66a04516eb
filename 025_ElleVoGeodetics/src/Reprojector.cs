/*
 * Wraps a coordinate-conversion delegate with source and target CRS codes and a description, and
 * applies it to single coordinates or arrays. The non-generic class works on the base Coordinate
 * type. The generic one works on concrete types and also implements the non-generic interface by
 * casting each input to TSource, so callers holding only that interface can use a typed
 * reprojector.
 */
using ElleVo.Common.Coordinates;
using System;

namespace ElleVo.Geodetics {
  public class Reprojector : IReprojector {
    private readonly Func<Coordinate, Coordinate> reprojectFunc;

    public Reprojector(Func<Coordinate, Coordinate> func, int sourceId, int targetId, string description) {
      reprojectFunc = func;
      SourceCrsId = sourceId;
      TargetCrsId = targetId;
      Description = description;
    }

    public int SourceCrsId { get; protected set; }
    public int TargetCrsId { get; protected set; }
    public string Description { get; protected set; }

    public Coordinate Reproject(Coordinate coordinate) {
      return this.reprojectFunc(coordinate);
    }

    /// <summary>
    /// Returns a new array of the same length, with each element passed through the delegate in
    /// order; the input array is left as it is, and an empty array gives an empty result.
    /// </summary>
    public Coordinate[] Reproject(Coordinate[] coordinates) {
      var result = new Coordinate[coordinates.Length];
      for (int i = 0; i < coordinates.Length; i++) {
        result[i] = this.reprojectFunc(coordinates[i]);
      }

      return result;
    }
  }

  public class Reprojector<TSource, TTarget> : IReprojector<TSource, TTarget>, IReprojector
    where TSource : Coordinate where TTarget : Coordinate {
    private readonly Func<TSource, TTarget> reprojectFunc;

    public Reprojector(Func<TSource, TTarget> func, int sourceId, int targetId, string description) {
      reprojectFunc = func;
      SourceCrsId = sourceId;
      TargetCrsId = targetId;
      Description = description;
    }

    public int SourceCrsId { get; protected set; }
    public int TargetCrsId { get; protected set; }

    public string Description { get; protected set; }

    public TTarget Reproject(TSource coordinate) {
      return this.reprojectFunc(coordinate);
    }

    public TTarget[] Reproject(TSource[] coordinates) {
      var result = new TTarget[coordinates.Length];
      for (int i = 0; i < coordinates.Length; i++) {
        result[i] = this.reprojectFunc(coordinates[i]);
      }

      return result;
    }

    Coordinate IReprojector.Reproject(Coordinate coordinate) {
      // The as cast turns a coordinate that is not a TSource into null, so the delegate receives
      // null and its own checks decide what happens.
      return this.reprojectFunc(coordinate as TSource);
    }

    Coordinate[] IReprojector.Reproject(Coordinate[] coordinates) {
      var result = new Coordinate[coordinates.Length];
      for (int i = 0; i < coordinates.Length; i++) {
        result[i] = this.reprojectFunc(coordinates[i] as TSource);
      }

      return result;
    }
  }
}
