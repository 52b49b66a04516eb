using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using System;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace ElleVo.Common.Rotations
{
    /// <summary>
    /// A class representing roatation of 3D axes.
    /// </summary>
    public class Rotation3D : IEquatable<Rotation3D>
    {
        /// <summary>
        /// Cached matrix for the current angles. Constructors build it at once, while the angle
        /// setters only clear the flag. GetRotationMatrix rebuilds it on next use, so read it only
        /// through that method.
        /// </summary>
        private Matrix3D rotationMatrix;
        private bool isRotationMatrixUptoDate = false;

        #region Private Members

        private Angle heading;

        private Angle pitch;

        private Angle roll;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for angles.
        /// </summary>
        /// <param name="heading">Vehicle Heading (Yaw)</param>
        /// <param name="pitch">Vehicle Pitch</param>
        /// <param name="roll">Vehicle Roll</param>
        public Rotation3D(Angle heading, Angle pitch, Angle roll)
        {
            // An invalid input angle is replaced with Angle.Empty.
            this.heading = heading.IsValid ? new Angle(heading) : Angle.Empty;
            this.pitch = pitch.IsValid ? new Angle(pitch) : Angle.Empty;
            this.roll = roll.IsValid ? new Angle(roll) : Angle.Empty;

            SetRotationMatrix();
        }

        /// <summary>
        /// Constructor for degrees.
        /// </summary>
        /// <param name="heading">Vehicle Heading, Units =  Degrees (Yaw). Range -n - +n deg</param>
        /// <param name="pitch">Vehicle Pitch, Units =  Degrees. Range -n - +n deg</param>
        /// <param name="roll">Vehicle Roll, Units =  Degrees. Range -n - +n deg</param>
        public Rotation3D(double heading, double pitch, double roll)
        {
            // Degree values go straight into Angle, with no validity check here.
            this.heading = new Angle(heading, AngleUnit.DEG);
            this.pitch = new Angle(pitch, AngleUnit.DEG);
            this.roll = new Angle(roll, AngleUnit.DEG);

            SetRotationMatrix();
        }

        /// <summary>
        /// Constructor by value copy.
        /// </summary>
        /// <param name="value">Intstance to copy </param>
        public Rotation3D(Rotation3D value)
        {
            this.heading = new Angle(value.Heading);
            this.pitch = new Angle(value.Pitch);
            this.roll = new Angle(value.Roll);

            SetRotationMatrix();
        }

        public Rotation3D(XElement element)
        {
            // Reads the attributes ToXElement writes, in decimal degrees. A missing attribute
            // makes the double cast throw ArgumentNullException, and non-numeric text throws
            // FormatException.
            heading = new Angle((double)element.Attribute("Heading"), AngleUnit.DEG);
            pitch = new Angle((double)element.Attribute("Pitch"), AngleUnit.DEG);
            roll = new Angle((double)element.Attribute("Roll"), AngleUnit.DEG);

            SetRotationMatrix();
        }

        #endregion

        #region Helpers

        private void SetRotationMatrix()
        {
            rotationMatrix = Matrix3DHelpers.GetRotationMatrix(roll, pitch, heading);
            isRotationMatrixUptoDate = true;
        }

        private Matrix3D GetRotationMatrix()
        {
            if (!isRotationMatrixUptoDate)
            {
                SetRotationMatrix();
            }

            return rotationMatrix;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the heading. Heading is rotation about the engineering3D Z axis. 
        /// Negative rotation is Counter Clockwise.
        /// </summary>
        public Angle Heading
        {
            get { return heading; }
            set
            {
                // Assigning an equal angle leaves the cached matrix valid. Any change, including
                // storing Empty for an invalid value, marks it for rebuild.
                if (heading != value)
                {
                    if (value.IsValid)
                    {
                        heading = value;
                    }
                    else
                    {
                        heading = Angle.Empty;
                    }

                    isRotationMatrixUptoDate = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the pitch. Pitch is rotation about the engineering3D Y axis. 
        /// Negative rotation is upwards (lowers the nose).
        /// </summary>
        public Angle Pitch
        {
            get { return pitch; }
            set
            {
                if (pitch != value)
                {
                    if (value.IsValid)
                    {
                        pitch = value;
                    }
                    else
                    {
                        pitch = Angle.Empty;
                    }

                    isRotationMatrixUptoDate = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the roll. Roll is rotation about the engineering3D X axis. 
        /// Negative rotation is to the right (roll to the right).
        /// </summary>
        public Angle Roll
        {
            get { return roll; }
            set
            {
                if (roll != value)
                {
                    if (value.IsValid)
                    {
                        roll = value;
                    }
                    else
                    {
                        roll = Angle.Empty;
                    }

                    isRotationMatrixUptoDate = false;
                }
            }
        }

        /// <summary>
        /// Property to check that if all rotations are Valid 
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (Heading == Angle.Invalid || Pitch == Angle.Invalid || Roll == Angle.Invalid)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Indicates that one or more rotations are invalid
        /// </summary>
        public bool IsInvalid
        {
            get { return !IsValid; }
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Transforms a Point3D in the 3DWorld to its translation after the rotation has been applied.
        /// </summary>
        /// <param name="point3DStart">The point that needs to be transformed.</param>
        /// <returns>Transformed point.</returns>
        public Point3D TranslatePoint3D(Point3D point3DStart)
        {
            // Only angles of exactly zero degrees skip the matrix and return the input as is. A
            // full turn of 360° still goes through the matrix.
            Point3D point3DFinal = point3DStart;

            // if there is no rotation (Rotation is zero), just return the original point
            if (Heading.DecimalDegrees != 0 || Pitch.DecimalDegrees != 0 || Roll.DecimalDegrees != 0)
            {
                point3DFinal = GetRotationMatrix().Transform(point3DStart);
            }

            return point3DFinal;
        }

        /// <summary>
        /// Performs 3D rotation on an offset origin assuming it to be starting at the 3D origin. Useful if the origin of the 3D system has to be moved.
        /// </summary>
        /// <param name="offsetX">Offset in the 3D system in the X direction.</param>
        /// <param name="offsetY">Offset in the 3D system in the Y direction.</param>
        /// <param name="offsetZ">Offset in the 3D system in the Z direction.</param>
        /// <returns>Rotated coordinate of the offseted origin</returns>
        public Engineering3D TranslateEngineering3D(Length offsetX, Length offsetY, Length offsetZ)
        {
            // if there is no rotation (Rotation is zero), just return the original point
            if (Heading.DecimalDegrees != 0 || Pitch.DecimalDegrees != 0 || Roll.DecimalDegrees != 0)
            {
                // The matrix works on plain numbers, so each axis is converted to metres first.
                // Each result axis goes back to the unit of the matching input axis: with X in
                // feet and Y in metres, the rotated X comes back in feet though it mixes both
                // inputs.
                double x = offsetX.Metres;
                double y = offsetY.Metres;
                double z = offsetZ.Metres;

                Point3D point3DStart = new Point3D(x, y, z);
                Matrix3D rotationMatrix = GetRotationMatrix();
                Point3D finalPoint = rotationMatrix.Transform(point3DStart);

                Length xLength = new Length(finalPoint.X, LengthUnit.Metre).ToUnitType(offsetX.Units);
                Length yLength = new Length(finalPoint.Y, LengthUnit.Metre).ToUnitType(offsetY.Units);
                Length zLength = new Length(finalPoint.Z, LengthUnit.Metre).ToUnitType(offsetZ.Units);

                return new Engineering3D(xLength, yLength, zLength);
            }

            // If there is no rotation input, just return original cooridnates
            return new Engineering3D(offsetX, offsetY, offsetZ);
        }

        /// <summary>
        /// Performs 3D rotation on an offset origin assuming it to be starting at the 3D origin. Useful if the origin of the 3D system has to be moved.
        /// </summary>
        /// <param name="engineering3DStartPoint">Offset in the 3D system.</param>
        /// <returns>Rotated coordinate of the offseted origin</returns>
        public Engineering3D TranslateEngineering3D(Engineering3D engineering3DStartPoint)
        {
            // if there is no rotation (Rotation is zero), just return the original point
            if (Heading.DecimalDegrees != 0 || Pitch.DecimalDegrees != 0 || Roll.DecimalDegrees != 0)
            {
                // Same conversion as the three-length overload. The unrotated path returns the
                // argument itself, not a new instance.
                double x = engineering3DStartPoint.X.Metres;
                double y = engineering3DStartPoint.Y.Metres;
                double z = engineering3DStartPoint.Z.Metres;

                Point3D point3DStart = new Point3D(x, y, z);
                Matrix3D rotationMatrix = GetRotationMatrix();
                Point3D finalPoint = rotationMatrix.Transform(point3DStart);

                Length xLength = new Length(finalPoint.X, LengthUnit.Metre).ToUnitType(engineering3DStartPoint.X.Units);
                Length yLength = new Length(finalPoint.Y, LengthUnit.Metre).ToUnitType(engineering3DStartPoint.Y.Units);
                Length zLength = new Length(finalPoint.Z, LengthUnit.Metre).ToUnitType(engineering3DStartPoint.Z.Units);

                return new Engineering3D(xLength, yLength, zLength);
            }

            // If there is no rotation input, just return original cooridnates
            return engineering3DStartPoint;
        }

        /// <summary>
        /// Exact comparison of the three angles. operator == resolves to this overload, while
        /// Equals(object) compares with the 3 argument, so the two use different comparisons.
        /// </summary>
        public bool Equals(Rotation3D other)
        {
            if (other is null)
            {
                return false;
            }

            if (this.Heading.Equals(other.Heading))
            {
                if (this.Pitch.Equals(other.Pitch))
                {
                    if (Roll.Equals(other.Roll))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public XElement ToXElement(XName name)
        {
            // Written in decimal degrees under the names the XElement constructor reads back.
            return new XElement(name,
                     new XAttribute("Heading", Heading.DecimalDegrees),
                     new XAttribute("Pitch", Pitch.DecimalDegrees),
                     new XAttribute("Roll", Roll.DecimalDegrees)
                     );
        }

        public Rotation3D Add(Rotation3D value)
        {
            // Adds angle by angle, which is not the composition of two rotations: (H10,P0,R0) +
            // (H20,P5,R0) gives (H30,P5,R0). The result passes through the Angle constructor, so
            // an invalid sum becomes Angle.Empty. A null argument throws NullReferenceException.
            return new Rotation3D(
                this.Heading + value.Heading,
                this.Pitch + value.Pitch,
                this.Roll + value.Roll);
        }

        public Rotation3D Subtract(Rotation3D value)
        {
            return new Rotation3D(
                this.Heading - value.Heading,
                this.Pitch - value.Pitch,
                this.Roll - value.Roll);
        }

        public Rotation3D Multiply(double value)
        {
            return new Rotation3D(
                this.Heading * value,
                this.Pitch * value,
                this.Roll * value);
        }

        public Rotation3D Divide(double value)
        {
            return new Rotation3D(
                this.Heading / value,
                this.Pitch / value,
                this.Roll / value);
        }

        /// <summary>
        /// The operators forward to the named methods, so a null left operand throws
        /// NullReferenceException.
        /// </summary>
        public static Rotation3D operator +(Rotation3D left, Rotation3D right)
        {
            return left.Add(right);
        }

        public static Rotation3D operator -(Rotation3D left, Rotation3D right)
        {
            return left.Subtract(right);
        }

        public static Rotation3D operator *(Rotation3D left, double right)
        {
            return left.Multiply(right);
        }

        public static Rotation3D operator /(Rotation3D left, double right)
        {
            return left.Divide(right);
        }

        /// <summary>
        /// Shared static instance with public angle setters, so assigning one of its angles changes
        /// it for every user. Modify a copy made with the copy constructor.
        /// </summary>
        public static readonly Rotation3D Identity = new Rotation3D(Angle.Empty, Angle.Empty, Angle.Empty);

        #endregion

        #region Overrides for equality

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                // base.Equals(null) returns false for any instance.
                return base.Equals(obj);
            }

            // Requires an exact type match, so a subclass instance never equals a Rotation3D here.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            var rotation3D = obj as Rotation3D;
            if (this.Heading.Equals(rotation3D.Heading, 3))
            {
                if (this.Pitch.Equals(rotation3D.Pitch, 3))
                {
                    if (Roll.Equals(rotation3D.Roll, 3))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            return Heading.GetHashCode() ^
                Pitch.GetHashCode() ^
                Roll.GetHashCode();
        }

        public static bool operator ==(Rotation3D left, Rotation3D right)
        {
            // Covers the same instance and two nulls.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(Rotation3D left, Rotation3D right)
        {
            return !(left == right);
        }

        #endregion Overrides for equality

        #region Overrides for formatting

        public override string ToString()
        {
            string format = "H:{0}, P:{1}, R:{2}";

            string heading = Angle.FromDegrees(this.Heading.DecimalDegrees).ToString();
            string pitch = Angle.FromDegrees(this.Pitch.DecimalDegrees).ToString();
            string roll = Angle.FromDegrees(this.Roll.DecimalDegrees).ToString();

            return string.Format(format, heading, pitch, roll);
        }

        #endregion
    }
}
