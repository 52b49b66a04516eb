// Stand-in for HelixToolkit.Wpf: the camera transform (view times projection) of a viewport.
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class Viewport3DHelper
    {
        /// <summary>
        /// The view matrix times the projection matrix of the viewport's camera, for the viewport's
        /// aspect ratio: it takes world points (as row vectors) to homogeneous clip coordinates.
        /// Identity when the viewport has no projection camera.
        /// </summary>
        public static Matrix3D GetCameraTransform(Viewport3D viewport)
        {
            // A MatrixCamera, or any camera that is not a ProjectionCamera, gives the identity in
            // this stub, unlike HelixToolkit, which uses a MatrixCamera's own view and projection
            // matrices.
            if (!(viewport.Camera is ProjectionCamera camera))
            {
                return Matrix3D.Identity;
            }

            double aspectRatio = viewport.ActualHeight > 0 ? viewport.ActualWidth / viewport.ActualHeight : 1.0;
            var view = GetViewMatrix(camera);
            var projection = GetProjectionMatrix(camera, aspectRatio);
            return view * projection;
        }

        private static Matrix3D GetViewMatrix(ProjectionCamera camera)
        {
            // Right-handed look-at: the camera looks down its -Z axis.
            var z = -camera.LookDirection;
            z.Normalize();
            var x = Vector3D.CrossProduct(camera.UpDirection, z);
            x.Normalize();
            var y = Vector3D.CrossProduct(z, x);
            var position = (Vector3D)camera.Position;

            var view = new Matrix3D(
                x.X, y.X, z.X, 0,
                x.Y, y.Y, z.Y, 0,
                x.Z, y.Z, z.Z, 0,
                -Vector3D.DotProduct(x, position), -Vector3D.DotProduct(y, position), -Vector3D.DotProduct(z, position), 1);

            if (camera.Transform != null && !camera.Transform.Value.IsIdentity)
            {
                var cameraTransform = camera.Transform.Value;
                cameraTransform.Invert();
                view = cameraTransform * view;
            }

            return view;
        }

        private static Matrix3D GetProjectionMatrix(ProjectionCamera camera, double aspectRatio)
        {
            double zn = camera.NearPlaneDistance;
            double zf = camera.FarPlaneDistance;

            if (camera is PerspectiveCamera perspective)
            {
                double xScale = 1 / Math.Tan(Math.PI * perspective.FieldOfView / 360);
                double yScale = aspectRatio * xScale;
                double m33 = double.IsPositiveInfinity(zf) ? -1 : zf / (zn - zf);
                double m43 = zn * m33;
                return new Matrix3D(
                    xScale, 0, 0, 0,
                    0, yScale, 0, 0,
                    0, 0, m33, -1,
                    0, 0, m43, 0);
            }

            if (camera is OrthographicCamera orthographic)
            {
                double w = orthographic.Width;
                double h = w / aspectRatio;
                double m33 = 1 / (zn - zf);
                return new Matrix3D(
                    2 / w, 0, 0, 0,
                    0, 2 / h, 0, 0,
                    0, 0, m33, 0,
                    0, 0, zn * m33, 1);
            }

            return Matrix3D.Identity;
        }
    }
}
