/*
 * Holds three angular accelerations as one vector. The sum and difference operators build a new
 * vector axis by axis, and ToString prints the three parts labelled X, Y and Z.
 */
using System;


namespace ElleVo.Common.Units
{
  /// <summary>
  /// Three-axis angular acceleration; the components are fixed at construction.
  /// </summary>
  public class AngularAcceleration3D
  {
    /// <summary>
    /// These shared instances can be handed out freely because no member changes the components
    /// after construction.
    /// </summary>
    public static readonly AngularAcceleration3D Zero = new AngularAcceleration3D(AngularAcceleration.Zero, AngularAcceleration.Zero, AngularAcceleration.Zero);
    public static readonly AngularAcceleration3D Invalid = new AngularAcceleration3D(AngularAcceleration.Invalid, AngularAcceleration.Invalid, AngularAcceleration.Invalid);

    private AngularAcceleration x;
    private AngularAcceleration y;
    private AngularAcceleration z;

    public AngularAcceleration3D(AngularAcceleration x, AngularAcceleration y, AngularAcceleration z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public AngularAcceleration X
    {
      get { return x; }
    }

    public AngularAcceleration Y
    {
      get { return y; }
    }

    public AngularAcceleration Z
    {
      get { return z; }
    }

    public static AngularAcceleration3D operator -(AngularAcceleration3D left, AngularAcceleration3D right)
    {
      // Each axis is combined by AngularAcceleration's own operator, and neither argument is
      // changed.
      return new AngularAcceleration3D(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
    }

    public static AngularAcceleration3D operator +(AngularAcceleration3D left, AngularAcceleration3D right)
    {
      return new AngularAcceleration3D(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
    }

    public override string ToString()
    {
      // Each component is written with its own ToString, giving text of the form "X:a, Y:b, Z:c".
      return String.Format("X:{0}, Y:{1}, Z:{2}", x.ToString(), y.ToString(), z.ToString());
    }
  }
}
