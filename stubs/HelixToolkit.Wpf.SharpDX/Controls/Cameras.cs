// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): cameras. Their values are dependency properties, so Changed fires on each change as in the library.
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Camera : Animatable
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Point3D), typeof(Camera), new PropertyMetadata(new Point3D(0, 0, 0)));

        public static readonly DependencyProperty LookDirectionProperty = DependencyProperty.Register(
            nameof(LookDirection), typeof(Vector3D), typeof(Camera), new PropertyMetadata(new Vector3D(0, 0, -5)));

        public static readonly DependencyProperty UpDirectionProperty = DependencyProperty.Register(
            nameof(UpDirection), typeof(Vector3D), typeof(Camera), new PropertyMetadata(new Vector3D(0, 1, 0)));

        public Point3D Position
        {
            get { return (Point3D)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public Vector3D LookDirection
        {
            get { return (Vector3D)GetValue(LookDirectionProperty); }
            set { SetValue(LookDirectionProperty, value); }
        }

        public Vector3D UpDirection
        {
            get { return (Vector3D)GetValue(UpDirectionProperty); }
            set { SetValue(UpDirectionProperty, value); }
        }

        /// <summary>Looks from Position along LookDirection (right-handed).</summary>
        public Matrix CreateViewMatrix()
        {
            var position = Position.ToVector3();
            return Matrix.LookAtRH(position, position + LookDirection.ToVector3(), UpDirection.ToVector3());
        }

        public abstract Matrix CreateProjectionMatrix(double aspectRatio);

        /// <summary>The view matrix times the projection matrix, as a WPF matrix.</summary>
        public Matrix3D GetViewProjectionMatrix3D(double aspectRatio)
        {
            return (CreateViewMatrix() * CreateProjectionMatrix(aspectRatio)).ToMatrix3D();
        }
    }

    public abstract class ProjectionCamera : Camera
    {
        public static readonly DependencyProperty NearPlaneDistanceProperty = DependencyProperty.Register(
            nameof(NearPlaneDistance), typeof(double), typeof(ProjectionCamera), new PropertyMetadata(0.001));

        public static readonly DependencyProperty FarPlaneDistanceProperty = DependencyProperty.Register(
            nameof(FarPlaneDistance), typeof(double), typeof(ProjectionCamera), new PropertyMetadata(1e3));

        public double NearPlaneDistance
        {
            get { return (double)GetValue(NearPlaneDistanceProperty); }
            set { SetValue(NearPlaneDistanceProperty, value); }
        }

        public double FarPlaneDistance
        {
            get { return (double)GetValue(FarPlaneDistanceProperty); }
            set { SetValue(FarPlaneDistanceProperty, value); }
        }
    }

    public class PerspectiveCamera : ProjectionCamera
    {
        public static readonly DependencyProperty FieldOfViewProperty = DependencyProperty.Register(
            nameof(FieldOfView), typeof(double), typeof(PerspectiveCamera), new PropertyMetadata(45.0));

        /// <summary>Horizontal field of view in degrees.</summary>
        public double FieldOfView
        {
            get { return (double)GetValue(FieldOfViewProperty); }
            set { SetValue(FieldOfViewProperty, value); }
        }

        public override Matrix CreateProjectionMatrix(double aspectRatio)
        {
            // The vertical angle follows from the horizontal one and the aspect ratio.
            var horizontal = FieldOfView * Math.PI / 180;
            var vertical = 2 * Math.Atan(Math.Tan(horizontal / 2) / aspectRatio);
            return Matrix.PerspectiveFovRH((float)vertical, (float)aspectRatio, (float)NearPlaneDistance, (float)FarPlaneDistance);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new PerspectiveCamera();
        }
    }

    public static class CameraExtensions
    {
        /// <summary>
        /// Points the camera at target from the given direction: the position moves so that
        /// Position + LookDirection is the target. No animation runs here; the move is immediate.
        /// </summary>
        public static void LookAt(this Camera camera, Point3D target, Vector3D newLookDirection, double animationTime)
        {
            camera.LookAt(target, newLookDirection, camera.UpDirection, animationTime);
        }

        /// <summary>
        /// The animationTime argument is ignored in this stub and the camera jumps at once, unlike
        /// the library, which animates the move over that time.
        /// </summary>
        public static void LookAt(this Camera camera, Point3D target, Vector3D newLookDirection, Vector3D newUpDirection, double animationTime)
        {
            camera.Position = target - newLookDirection;
            camera.LookDirection = newLookDirection;
            camera.UpDirection = newUpDirection;
        }
    }
}
