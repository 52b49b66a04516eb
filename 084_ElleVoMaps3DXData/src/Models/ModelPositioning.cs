/*
 * An immutable model placement: location, offset, uniform scale, and heading, pitch and roll in
 * degrees. The six-argument constructor is also the one Json.NET uses. IsValid checks the values,
 * and ToTransformation3D builds a WPF transform that applies offset, scale, roll, pitch, heading
 * and location in that order. Components within tolerance of their identity value are left out of
 * the chain.
 */
using System.Linq;
using System.Windows.Media.Media3D;

using ElleVo.Common.Extensions;

using Newtonsoft.Json;

namespace ElleVo.Maps3DX.Data.Models
{
    public class ModelPositioning
    {
        /// <summary>
        /// Defaults: zero offset, scale 1, no pitch and no roll.
        /// </summary>
        public ModelPositioning(Point3D location, double headingDegrees)
            : this(location, new Point3D(0, 0, 0), 1, headingDegrees, 0, 0)
        {
        }

        /// <summary>
        /// A placement with no roll.
        /// </summary>
        public ModelPositioning(Point3D location, Point3D offset, double scale, double headingDegrees, double pitchDegrees)
            : this(location, offset, scale, headingDegrees, pitchDegrees, 0)
        {
        }

        /// <summary>
        /// Json.NET calls this constructor and matches JSON properties to its parameter names.
        /// </summary>
        [JsonConstructor]
        public ModelPositioning(Point3D location, Point3D offset, double scale, double headingDegrees, double pitchDegrees, double rollDegrees)
        {
            Location = location;
            Offset = offset;
            Scale = scale;
            HeadingDegrees = headingDegrees;
            PitchDegrees = pitchDegrees;
            RollDegrees = rollDegrees;
        }

        public Point3D Location { get; }

        public Point3D Offset { get; }

        public double Scale { get; }

        public double HeadingDegrees { get; }

        public double PitchDegrees { get; }

        public double RollDegrees { get; }

        public bool IsValid()
        {
            // Scale must also be above zero, because a zero or negative scale is rejected; Offset
            // is not checked.
            return Location.IsValid() && Scale.IsValid() && (Scale > 0) &&
                   HeadingDegrees.IsValid() && PitchDegrees.IsValid() && RollDegrees.IsValid();
        }

        public Transform3D ToTransformation3D()
        {
            // A Transform3DGroup applies its children in the order they are added, so the order of
            // the steps below decides the result.
            var modelPosition3D = new Transform3DGroup();

            if (!Offset.X.EQ(0, RealExtensions.Epsilon.ControlPointCoordinates) ||
                !Offset.Y.EQ(0, RealExtensions.Epsilon.ControlPointCoordinates) ||
                !Offset.Z.EQ(0, RealExtensions.Epsilon.ControlPointCoordinates))
            {
                modelPosition3D.Children.Add(new TranslateTransform3D(Offset.ToVector3D()));
            }

            if (!Scale.EQ(1, RealExtensions.Epsilon.MultiplicativeFactor))
            {
                modelPosition3D.Children.Add(new ScaleTransform3D(Scale, Scale, Scale));
            }

            if (!RollDegrees.EQ(0, RealExtensions.Epsilon.AngleDegrees))
            {
                // Roll turns about the Y axis, pitch about X and heading about Z, all about the
                // model origin before the location is applied.
                modelPosition3D.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), RollDegrees)));
            }

            if (!PitchDegrees.EQ(0, RealExtensions.Epsilon.AngleDegrees))
            {
                modelPosition3D.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), PitchDegrees)));
            }

            if (!HeadingDegrees.EQ(0, RealExtensions.Epsilon.AngleDegrees))
            {
                // The angle is negated because a positive AxisAngleRotation3D turns
                // counter-clockwise, so a positive heading turns clockwise seen from +Z.
                modelPosition3D.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -HeadingDegrees)));
            }

            if (!Location.X.EQ(0, RealExtensions.Epsilon.ControlPointCoordinates) ||
                !Location.Y.EQ(0, RealExtensions.Epsilon.ControlPointCoordinates) ||
                !Location.Z.EQ(0, RealExtensions.Epsilon.ControlPointCoordinates))
            {
                // The location is added last, so all scaling and rotation happen about the model's
                // own origin.
                modelPosition3D.Children.Add(new TranslateTransform3D(Location.ToVector3D()));
            }

            // With every component at its identity value, the shared identity transform is
            // returned instead of an empty group.
            if (!modelPosition3D.Children.Any())
            {
                return Transform3D.Identity;
            }

            // A single step is returned on its own rather than wrapped in a group.
            if (modelPosition3D.Children.Count == 1)
            {
                return modelPosition3D.Children.First();
            }

            return modelPosition3D;
        }
    }
}
