/*
 * Holds a three-axis angular velocity as three AngularVelocity components and does vector
 * arithmetic on it: component-wise addition and subtraction, division by a time step to give an
 * AngularAcceleration3D, and rotation through heading, pitch and roll with a WPF Matrix3D. The
 * fields are set only in the constructor, so every operation returns a new instance.
 */
using System;
using System.Windows.Media.Media3D;


namespace ElleVo.Common.Units
{
  public class AngularVelocity3D
  {
    /// <summary>
    /// These are shared instances; no member alters an instance after construction, so callers can
    /// reuse them.
    /// </summary>
    public static readonly AngularVelocity3D Zero = new AngularVelocity3D(AngularVelocity.Zero, AngularVelocity.Zero, AngularVelocity.Zero);
    public static readonly AngularVelocity3D Invalid = new AngularVelocity3D(AngularVelocity.Invalid, AngularVelocity.Invalid, AngularVelocity.Invalid);

    private AngularVelocity x;
    private AngularVelocity y;
    private AngularVelocity z;

    public AngularVelocity3D(AngularVelocity x, AngularVelocity y, AngularVelocity z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public AngularVelocity X
    {
      get { return x; }
    }

    public AngularVelocity Y
    {
      get { return y; }
    }

    public AngularVelocity Z
    {
      get { return z; }
    }

    public static AngularVelocity3D operator -(AngularVelocity3D left, AngularVelocity3D right)
    {
      return new AngularVelocity3D(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
    }

    public static AngularVelocity3D operator +(AngularVelocity3D left, AngularVelocity3D right)
    {
      return new AngularVelocity3D(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
    }

    /// <summary>
    /// Divides each component's rad/s value by the step's total seconds. For example, (1, 0, 2)
    /// rad/s over 0.5 s gives (2, 0, 4) rad/s². A zero TimeSpan makes the double division yield
    /// infinity or NaN rather than throw.
    /// </summary>
    public static AngularAcceleration3D operator /(AngularVelocity3D left, TimeSpan deltaTime)
    {
      var seconds = deltaTime.TotalSeconds;

      return new AngularAcceleration3D(
        AngularAcceleration.FromRadiansPerSecond2(left.X.RadiansPerSecond / seconds),
        AngularAcceleration.FromRadiansPerSecond2(left.Y.RadiansPerSecond / seconds),
        AngularAcceleration.FromRadiansPerSecond2(left.Z.RadiansPerSecond / seconds)
        );
    }

    public AngularVelocity3D Rotate3D(Angle heading, Angle pitch, Angle roll)
    {            
      // Invalid angles are replaced with Angle.Empty so the rotation matrix can still be built.
      if (heading.IsInvalid) heading = Angle.Empty;
      if (pitch.IsInvalid) pitch = Angle.Empty;
      if (roll.IsInvalid) roll = Angle.Empty;

      var angularAccelerationVector = new Vector3D(X.RadiansPerSecond, Y.RadiansPerSecond, Z.RadiansPerSecond);
      // The helper takes the angles in roll, pitch, heading order, which differs from this
      // method's parameter order.
      var rotationMatrix = Helpers.Matrix3DHelpers.GetRotationMatrix(roll, pitch, heading);

      var rotatedAngularAccelerationVector = rotationMatrix.Transform(angularAccelerationVector);

      return new AngularVelocity3D(
        AngularVelocity.FromRadiansPerSecond(rotatedAngularAccelerationVector.X),
        AngularVelocity.FromRadiansPerSecond(rotatedAngularAccelerationVector.Y),
        AngularVelocity.FromRadiansPerSecond(rotatedAngularAccelerationVector.Z)
        );
    }

    public override string ToString()
    {
      return String.Format("X:{0}, Y:{1}, Z:{2}", x.ToString(), y.ToString(), z.ToString());
    }
  }
}
