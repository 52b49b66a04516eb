/*
 * Event data pairing an elevation observation with a 3D rotation matrix; both are set in the
 * constructor and are read-only from outside.
 */
using ElleVo.NavViewCore.Observations;
using System;
using System.Windows.Media.Media3D;

namespace ElleVo.Calculations.Events
{
    public class ElevationUpdatedEventArgs: EventArgs
    {
        public ElevationUpdatedEventArgs(ElevationObservation elevationObservation, Matrix3D rotationMatrix)
        {
            ElevationObservation = elevationObservation;
            RotationMatrix = rotationMatrix;
        }

        public ElevationObservation ElevationObservation { get; private set; }
        public Matrix3D RotationMatrix { get; private set; }
    }
}
