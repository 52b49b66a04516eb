/*
 * Builds a reprojector between two horizontal CRSs in two stages. GetTransform first picks a datum
 * step between their base geographic CRSs: an identity when both share one, otherwise the first
 * transformation matching forward, then the first matching in reverse. CreateFromCrs then wraps
 * that step with a grid-to-geographic conversion on the source side and a geographic-to-grid
 * conversion on the target side, according to whether each CRS is projected or geographic. The
 * reprojector carries both CRS codes and the chosen transformation's description. Unsupported kind
 * combinations, or pairs with no transformation, throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics {
  public class ReprojectorFactory {
    public static IReprojector CreateFromCrs(IHorizontalCrs source, IHorizontalCrs target, IGeodesy geodesy) {
      if (geodesy == null) {
        throw new InvalidOperationException("Cannot create reprojector with null geodesy");
      }

      // Materialised once so that the forward and reverse searches scan the same list.
      var transformations = geodesy.Transformations.ToList();
      Transformation transformation;
      // Runs before the CRS kind checks, so a pair with no usable transformation throws
      // ArgumentException even when the kind combination is supported.
      var transform = GetTransform(source, target, transformations, out transformation);

      if (target is IProjectedCrs) {
        var targetCrs = target as IProjectedCrs;

        if (source is IProjectedCrs) {
          return new Reprojector<Projected2D, Projected2D>(CreateProj2DtoProj2DFunc(transform, source as IProjectedCrs, targetCrs), 
            source.CrsCode, target.CrsCode, transformation.Description);
        } else if (source is IGeographic2DCrs) {
          return new Reprojector<Geographic2D, Projected2D>(CreateGeo2DtoProj2DFunc(transform, targetCrs),
            source.CrsCode, target.CrsCode, transformation.Description);
        }
      }

      if (target is IGeographic2DCrs) {
        if (source is IProjectedCrs) {
          return new Reprojector<Projected2D, Geographic2D>(CreateProj2DtoGeo2DFunc(transform, source as IProjectedCrs),
            source.CrsCode, target.CrsCode, transformation.Description);
        } else if (source is IGeographic2DCrs) {
          // Geographic to geographic needs only the datum step, so the transform is used directly
          // with no grid conversion.
          return new Reprojector<Geographic2D, Geographic2D>(transform, source.CrsCode, target.CrsCode, transformation.Description);
        }
      }

      throw new ArgumentException();
    }

    private static Func<Geographic2D, Geographic2D> GetTransform(IHorizontalCrs source, IHorizontalCrs target,
      List<Transformation> transformations, out Transformation transformation) {

      if (source.Geog2DCrsCode == target.Geog2DCrsCode) {
        transformation = new NopTransformation(source.CrsDescription, target.CrsDescription);
        // Identity step: the coordinate, including its CrsCode, comes back unchanged and is not
        // checked.
        return (c) => c;
      }

      Transformation forwardTransform = ForwardMatch(source, target, transformations);
      if (forwardTransform != null) {
        transformation = forwardTransform;
        return GetForwardTransformOperation(forwardTransform, source, target);
      }

      Transformation reverseTransform = ReverseMatch(source, target, transformations);
      if (reverseTransform != null) {
        transformation = reverseTransform;
        return GetReverseTransformOperation(reverseTransform, source, target);
      }

      throw new ArgumentException();
    }

    private static Func<Geographic2D, Geographic2D> GetForwardTransformOperation(Transformation forwardTransform, IHorizontalCrs source, IHorizontalCrs target) {
      return (c) => {
        ThrowIfCoordinateNotValidGeo2D(c);

        // A Geographic2D tagged with any other code is rejected, so input must carry the source's
        // base geographic code, e.g. 10 when a projected source's Geog2DCrsCode is 10.
        if (c.CrsCode != source.Geog2DCrsCode) { 
          throw new ReprojectionException($"Input Coordinate CRS {c.CrsCode} does not match required source CRS of {source.Geog2DCrsCode}");
        }

        var transformed = forwardTransform.Forward(c) as Geographic2D;
        // The result is retagged with the target's base geographic code.
        transformed.CrsCode = target.Geog2DCrsCode;
        return transformed;
      };
    }
    
    private static Func<Geographic2D, Geographic2D> GetReverseTransformOperation(Transformation reverseTransform, IHorizontalCrs source, IHorizontalCrs target) {
      return (c) => {
        ThrowIfCoordinateNotValidGeo2D(c);

        if (c.CrsCode != source.Geog2DCrsCode) {
          throw new ReprojectionException($"Input Coordinate CRS {c.CrsCode} does not match required source CRS of {source.Geog2DCrsCode} (reverse operation)");
        }

        // A transformation listed from target to source is run through its Reverse method to go
        // from source to target.
        var transformed = reverseTransform.Reverse(c) as Geographic2D;
        transformed.CrsCode = target.Geog2DCrsCode;
        return transformed;
      };
    }

    private static void ThrowIfCoordinateNotValidGeo2D(Coordinate c) {
      if (c == null) {
        throw new ReprojectionException("Input Coordinate is Null");
      }

      if (c as Geographic2D == null) {
        throw new ReprojectionException("Input Coordinate to Transform must be a Geographic2D");
      }
    }

    private static void ThrowIfCoordinateNotValidProj2D(Coordinate c) {
      if (c == null) {
        throw new ReprojectionException("Input Coordinate is Null");
      }

      if (!(c is Projected2D)) {
        throw new ReprojectionException("Input Coordinate to Operation must be a Projected2D");
      }
    }

    private static IReprojector CreateReprojector(Func<Coordinate, Coordinate> func, int sourceId, int targetId, string description) {
      return new Reprojector(func, sourceId, targetId, description);
    }

    private static Func<Coordinate, Coordinate> CreateNopFunc(IProjectedCrs sourceCrs, IProjectedCrs targetCrs) {
      return (c) => c;
    }

    private static Func<Coordinate, Coordinate> CreateNopFunc(IGeographic2DCrs sourceCrs, IGeographic2DCrs targetCrs) {
      return (c) => c;
    }

    private static Func<Geographic2D, Projected2D> CreateGeo2DtoProj2DFunc(
      Func<Geographic2D, Geographic2D> transform, IProjectedCrs targetCrs) {
      // This wrapper does no checking of its own; input checks come from the datum step, except
      // for the identity step, which hands input straight to the target's GeoToGrid.
      return (c) => targetCrs.GeoToGrid(transform(c));
    }

    private static Func<Projected2D, Projected2D> CreateProj2DtoProj2DFunc(
      Func<Geographic2D, Geographic2D> transform, IProjectedCrs sourceCrs, IProjectedCrs targetCrs) {
      return (c) => {
        // Rejects null and any coordinate in neither the source projected CRS nor its base
        // geographic CRS, before any conversion.
        ThrowIfNotValidCoordinate(c, sourceCrs);
        return targetCrs.GeoToGrid(transform(GetGeo(c, sourceCrs)));
      };
    }

    private static Func<Projected2D, Geographic2D> CreateProj2DtoGeo2DFunc(Func<Geographic2D, Geographic2D> transform, 
      IProjectedCrs sourceCrs) {
      return (c) => {
        ThrowIfNotValidCoordinate(c, sourceCrs);
        return transform(GetGeo(c, sourceCrs));
      };
    }

    private static Geographic2D GetGeo(Coordinate c, IProjectedCrs sourceCrs) {
      // Geographic input passes through, and projected input is converted with the source's
      // GridToGeo; only types already accepted by IsValidCoordinate reach here.
      return c is Geographic2D ? (Geographic2D)c : sourceCrs.GridToGeo((Projected2D)c);
    }

    private static void ThrowIfNotValidCoordinate(Coordinate c, IProjectedCrs sourceCrs) {
      if (!IsValidCoordinate(c, sourceCrs)) {
        throw new ReprojectionException("Coordinate is not valid for the source CRS");
      }
    }

    private static bool IsValidCoordinate(Coordinate c, IProjectedCrs sourceCrs) {
      // Accepts a Projected2D tagged with the projected CRS's own code, or a Geographic2D tagged
      // with its base geographic code; for code 100 with base 10, a Projected2D tagged 10 is
      // rejected.
      return IsValidProj2D(c, sourceCrs.CrsCode) || IsValidGeo2D(c, sourceCrs.Geog2DCrsCode);
    }

    private static bool IsValidProj2D(Coordinate c, int sourceCrsId) {
      return c is Projected2D && c.CrsCode == sourceCrsId;
    }

    private static bool IsValidGeo2D(Coordinate c, int sourceGeoCrsId) {
      return c is Geographic2D && c.CrsCode == sourceGeoCrsId;
    }

    private static Transformation ForwardMatch(IHorizontalCrs sourceCrs, IHorizontalCrs targetCrs, List<Transformation> transformations) {
      // Finds a transformation whose Source and Target codes equal the two base geographic codes;
      // with duplicates, the first in list order wins, and null means no match.
      return transformations.FirstOrDefault(s => s.Source.CrsCode == sourceCrs.Geog2DCrsCode && s.Target.CrsCode == targetCrs.Geog2DCrsCode);
    }

    private static Transformation ReverseMatch(IHorizontalCrs sourceCrs, IHorizontalCrs targetCrs, List<Transformation> transformations) {
      // The same search with the ends swapped, for transformations defined from target to source.
      return transformations.FirstOrDefault(s => s.Target.CrsCode == sourceCrs.Geog2DCrsCode && s.Source.CrsCode == targetCrs.Geog2DCrsCode);
    }
  }
}
