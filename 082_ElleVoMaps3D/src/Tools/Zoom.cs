/*
 * Static camera helpers for the map viewport. ZoomExtents places the camera above the origin at a
 * distance derived from the viewport width. ZoomIn and ZoomOut pass opposite factors to the Helix
 * camera controller.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D.Tools
{
    public static class Zoom
    {
        public static void ZoomExtents(Map3D map3d)
        {
            double FOV = 45 * (Math.PI / 180);
            // This is the distance at which the viewport width spans a 45° field of view. For a
            // width of 800: 400 / tan(22.5°) ≈ 400 / 0.414 ≈ 966.
            double desiredDistance = 0.5 * map3d.HelixViewport3D.ActualWidth / Math.Tan(0.5 * FOV);

            map3d.HelixViewport3D.Camera.Position = new Point3D(0, 0, desiredDistance);
            // From (0,0,d), this direction reaches the point (0,1,0), so the camera looks almost
            // straight down, tilted slightly toward +Y.
            map3d.HelixViewport3D.Camera.LookDirection = new Vector3D(0, 1, -desiredDistance);
            map3d.HelixViewport3D.Camera.UpDirection = new Vector3D(0, 0, 1);
        }

        public static void ZoomIn(Map3D map3d)
        {
            // The negative factor zooms in, and ZoomOut uses the positive one.
            map3d.HelixViewport3D.CameraController.Zoom(-1.2);
        }

        public static void ZoomOut(Map3D map3d)
        {
            map3d.HelixViewport3D.CameraController.Zoom(1.2);
        }
    }
}
