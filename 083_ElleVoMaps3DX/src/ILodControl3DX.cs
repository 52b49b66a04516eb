/*
 * Contract for a control with a floating-origin transform that updates its level of detail from a
 * real-world camera position and frustum, raises an event on position or shape changes, and takes
 * material color and opacity overrides.
 */
using ElleVo.Maps3DX.Core;
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX
{
    public interface ILodControl3DX : IFloatingOriginScaleControl
    {
        event EventHandler PositionOrShapeChanged;
        Color? MaterialColorOverride { get; set; }
        double? MaterialOpacityOverride { get; set; }

        bool RequiresBackgroundDataProcessing { get; }
        void UpdateLevelOfDetail(Point3D cameraPositionRealWorld, Frustum frustumRealWorld);
        void UpdateLevelOfDetailProcessDataInBackground(Point3D cameraPositionRealWorld, Frustum frustumRealWorld);
        IFloatingOriginScaleControl GenerateSelectionIndicator();
    }
}
