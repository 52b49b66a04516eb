/*
 * Holds one rotation angle per axis as an immutable value: the fields are readonly and only the
 * constructor sets them.
 */
using ElleVo.Common.Units;

namespace ElleVo.MathEx
{
    public readonly struct RotationAngles
    {
        public readonly Angle XRotation;
        public readonly Angle YRotation;
        public readonly Angle ZRotation;

        public RotationAngles(Angle xRotation, Angle yRotation, Angle zRotation)
        {
            this.XRotation = xRotation;
            this.YRotation = yRotation;
            this.ZRotation = zRotation;
        }
    }

}
