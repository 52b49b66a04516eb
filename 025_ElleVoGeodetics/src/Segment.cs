/*
 * Models a straight segment between two grid points, with depths and end direction vectors, and
 * converts between grid coordinates and a line frame whose origin is the start point and whose +Y
 * axis runs along the segment. The frame transforms are built lazily from the current positions
 * and solDepth, then frozen and cached, so these must be set before the first conversion.
 * ToLinePoint with isInSegment adds a bounds test using the end vectors. The overload taking
 * SegmentStartEnd projects a point onto the segment with vector arithmetic and interpolates depth.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace ElleVo.Geodetics {
  public class Segment {
    /// <summary>
    /// Segment Constructor
    /// </summary>
    public Segment() {
      solPosition = new Point();
      eolPosition = new Point();
    }

    /// <summary>
    /// Segment Constructor
    /// </summary>
    /// <param name="startOfLine">Start of Line Grid</param>
    /// <param name="endOfLine">End of Line Grid</param>
    public Segment(Point startOfLine, Point endOfLine) {
      this.solPosition = startOfLine;
      this.eolPosition = endOfLine;
    }

    public Segment(Point startOfLine, double solDeflection, Point endOfLine, double eolDeflection) {
      this.solPosition = startOfLine;
      this.solDeflection = solDeflection;
      // A negative deflection marks the turn as counterclockwise.
      this.solDeflectCounterClockwise = solDeflection < 0;
      this.eolPosition = endOfLine;
      this.eolDeflection = eolDeflection;
      this.eolDeflectCounterClockwise = eolDeflection < 0;
    }

    //Start of line grid position
    public Point solPosition;

    //Start of Line grid depth
    public double solDepth;

    //Deflection from segment -> previous segment, at segment.solPosition
    public double solDeflection;

    public Boolean solDeflectCounterClockwise;

    //Vector representing direction of segment at solPosition.
    public Vector solVector;

    //End of Line grid position
    public Point eolPosition;

    //End of Line grid depth
    public double eolDepth;

    public double segmentSolDdl;

    // Vector representing direction of segment at eolPosition
    public Vector eolVector;

    public double eolDeflection;

    public Boolean eolDeflectCounterClockwise;

    private TranslateTransform3D translate;

    private RotateTransform3D rotateTransform3D;

    public Segment DeepCopy() {
      // MemberwiseClone also copies the cached frozen transforms, so the copy shares them with
      // this segment.
      Segment newSegment = (Segment)this.MemberwiseClone();
      newSegment.solPosition = new Point(this.solPosition.X, this.solPosition.Y);
      newSegment.eolPosition = new Point(this.eolPosition.X, this.eolPosition.Y);
      newSegment.solVector = new Vector(this.solVector.X, this.solVector.Y);
      newSegment.eolVector = new Vector(this.eolVector.X, this.eolVector.Y);
      return newSegment;
    }


    /// <summary>
    /// Return segment length
    /// </summary>
    public double segmentLength {
      get {
        return (this.eolPosition - this.solPosition).Length;
      }
    }


    protected TranslateTransform3D Translate {
      get {
        if (this.translate == null) {
          // Moves solPosition to the origin and adds solDepth to Z; it is built once, so later
          // changes to solPosition or solDepth are not reflected.
          this.translate = new TranslateTransform3D(-solPosition.X, -solPosition.Y, solDepth);
          this.translate.Freeze();
        }

        return this.translate;
      }
    }

    protected RotateTransform3D Rotate {
      get {
        if (this.rotateTransform3D == null) {
          Vector v = this.eolPosition - this.solPosition;

          //Angle of rotation
          double angle = Vector.AngleBetween(new Vector(0, 1), v);

          // Rotates by minus the signed angle from +Y to the segment; for (0,0) to (10,0) the
          // angle is -90 degrees, so a +90 degree turn maps (10,0) to (0,10).
          this.rotateTransform3D = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -angle));
          this.rotateTransform3D.Freeze();
        }

        return this.rotateTransform3D;
      }
    }

    public Point3D ToLinePoint(Point3D gridPoint) {

      // With start (0,0), end (10,0) and solDepth 0, grid point (5,2,0) becomes (-2,5,0), so Y is
      // the along-line distance and X the signed side offset.
      return this.Rotate.Transform(this.Translate.Transform(gridPoint));
    }

    public Point3D ToLinePoint(Point3D gridPoint, out bool isInSegment) {
      isInSegment = false;
      Point3D ret = this.Rotate.Transform(this.Translate.Transform(gridPoint));
      RotateTransform3D solWorldTransform;
      //Angle of rotation
      solWorldTransform = new RotateTransform3D(
        new AxisAngleRotation3D(new Vector3D(0, 0, 1), -Vector.AngleBetween(new Vector(0, 1), this.solVector)));
      // These frames use solVector and eolVector rather than the chord, so each boundary is
      // perpendicular to that end's direction vector.
      Point3D posFromSOL = solWorldTransform.Transform(this.Translate.Transform(gridPoint));

      TranslateTransform3D eolWorldTranslate = new TranslateTransform3D(-this.eolPosition.X, -this.eolPosition.Y, this.eolDepth);
      RotateTransform3D eolWorldTransform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -Vector.AngleBetween(new Vector(0, 1), this.eolVector)));
      Point3D posFromEOL = eolWorldTransform.Transform(eolWorldTranslate.Transform(gridPoint));


      // The point must lie on or past the start boundary and on or before the end boundary, judged
      // by Y (the along-line distance) in each end's own rotated frame.
      if (posFromSOL.Y >= 0 && posFromEOL.Y <= 0) {
        isInSegment = true;
      }

      return ret;
    }

    public Point3D FromLinePoint(Point3D linePoint) {

      // Undoes ToLinePoint by inverting the rotation first and then the translation, using the
      // same cached transforms.
      return this.Translate.Inverse.Transform(this.Rotate.Inverse.Transform(linePoint));
    }

    public Point3D? ToLinePoint(Point3D testPoint3D, out Vector3D offset, SegmentStartEnd segmentStartEnd) {
      Vector ab = new Vector(testPoint3D.X - this.solPosition.X, testPoint3D.Y - this.solPosition.Y);//Vector AB
      Vector d = new Vector(this.eolPosition.X - this.solPosition.X, this.eolPosition.Y - this.solPosition.Y);//Vector D
      double segmentLength = d.Length;
      d.Normalize();
      offset = new Vector3D();
      // The dot product of AB with the unit direction gives the along-line distance from the
      // start.
      offset.Y = Vector.Multiply(ab, d);//projection of AB

      offset.X = (this.solPosition.Y - this.eolPosition.Y) * testPoint3D.X + (this.eolPosition.X - this.solPosition.X) * testPoint3D.Y + (this.solPosition.X * this.eolPosition.Y - this.eolPosition.X * this.solPosition.Y);
      offset.X = offset.X / Math.Sqrt((this.eolPosition.X - this.solPosition.X) * (this.eolPosition.X - this.solPosition.X) + (this.eolPosition.Y - this.solPosition.Y) * (this.eolPosition.Y - this.solPosition.Y));
      // Signed perpendicular distance from the line equation, divided by the length and negated;
      // for start (0,0), end (10,0) and point (4,3) it is -3, with Y equal to 4.
      offset.X *= -1;

      // FIRST accepts any point up to the end, including before the start; LAST accepts any point
      // past the start; MID needs 0 <= Y <= length. Other points return null.
      if ((segmentStartEnd == SegmentStartEnd.FIRST && offset.Y <= segmentLength) ||
        (segmentStartEnd == SegmentStartEnd.LAST && offset.Y >= 0) ||
        ((segmentStartEnd == SegmentStartEnd.MID) && (offset.Y >= 0) && (offset.Y <= segmentLength))) {
        double depth = 0;
        if (segmentLength > 0) {
          // Linear depth interpolation: solDepth 100, eolDepth 200 and Y of 4 on a length of 10
          // give 40, so offset.Z is 140 plus the point's Z.
          depth = (this.eolDepth - this.solDepth) * (offset.Y / segmentLength);
          offset.Z = this.solDepth + depth + testPoint3D.Z;
        }
        Point position = this.solPosition + offset.Y * d;

        // This is the foot of the perpendicular, with Z set to the negated interpolated depth,
        // e.g. -140 in the example above.
        Point3D closestPoint3D = new Point3D(position.X, position.Y, -(this.solDepth + depth));
        return closestPoint3D;
      }

      return null;
    }
  }
}
