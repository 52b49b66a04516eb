/*
 * Event arguments that pair a 2D geographic observation with a rotation matrix. Both are set once
 * in the constructor and are read-only afterwards, and because Matrix3D is a struct the matrix is
 * held as a copy.
 */
using System;
using System.Windows.Media.Media3D;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Events
{
    public class Geographic2DUpdatedEventArgs : EventArgs
    {
        public Geographic2DUpdatedEventArgs(Geographic2DObservation geographic2DObservation, Matrix3D rotationMatrix)
        {
            Geographic2DObservation = geographic2DObservation;
            RotationMatrix = rotationMatrix;
        }

        public Geographic2DObservation Geographic2DObservation { get; private set; }
        public Matrix3D RotationMatrix { get; private set; }
    }
}
