// Stand-in for HelixToolkit.Wpf: points a camera at a target, at once or animated over a time in milliseconds.
using System;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class CameraHelper
    {
        /// <summary>Keeps the look direction and moves the camera so that it looks at target.</summary>
        public static void LookAt(ProjectionCamera camera, Point3D target, double animationTime)
        {
            LookAt(camera, target, camera.LookDirection, camera.UpDirection, animationTime);
        }

        /// <summary>
        /// Keeps the direction of looking and moves the camera to distance from target, looking at
        /// it.
        /// </summary>
        public static void LookAt(ProjectionCamera camera, Point3D target, double distance, double animationTime)
        {
            var direction = camera.LookDirection;
            direction.Normalize();
            LookAt(camera, target, direction * distance, camera.UpDirection, animationTime);
        }

        /// <summary>
        /// Looks at target along newLookDirection: the camera goes to target - newLookDirection.
        /// </summary>
        public static void LookAt(ProjectionCamera camera, Point3D target, Vector3D newLookDirection, Vector3D newUpDirection, double animationTime)
        {
            AnimateTo(camera, target - newLookDirection, newLookDirection, newUpDirection, animationTime);
        }

        private static void AnimateTo(ProjectionCamera camera, Point3D newPosition, Vector3D newDirection, Vector3D newUpDirection, double animationTime)
        {
            // The values shown now (animated or not) are where a new animation starts from.
            var fromPosition = camera.Position;
            var fromDirection = camera.LookDirection;
            var fromUpDirection = camera.UpDirection;

            camera.BeginAnimation(ProjectionCamera.PositionProperty, null);
            camera.BeginAnimation(ProjectionCamera.LookDirectionProperty, null);
            camera.BeginAnimation(ProjectionCamera.UpDirectionProperty, null);

            // The end values are set first, so they remain when the animations stop.
            camera.Position = newPosition;
            camera.LookDirection = newDirection;
            camera.UpDirection = newUpDirection;

            if (animationTime > 0)
            {
                var duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(animationTime));
                camera.BeginAnimation(ProjectionCamera.PositionProperty,
                    new Point3DAnimation(fromPosition, newPosition, duration) { AccelerationRatio = 0.3, DecelerationRatio = 0.5, FillBehavior = FillBehavior.Stop });
                camera.BeginAnimation(ProjectionCamera.LookDirectionProperty,
                    new Vector3DAnimation(fromDirection, newDirection, duration) { AccelerationRatio = 0.3, DecelerationRatio = 0.5, FillBehavior = FillBehavior.Stop });
                camera.BeginAnimation(ProjectionCamera.UpDirectionProperty,
                    new Vector3DAnimation(fromUpDirection, newUpDirection, duration) { AccelerationRatio = 0.3, DecelerationRatio = 0.5, FillBehavior = FillBehavior.Stop });
            }
        }
    }
}
