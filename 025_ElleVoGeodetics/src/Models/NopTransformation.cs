using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Models
{
    /// <summary>
    /// The transformation between two systems on the same datum: coordinates pass unchanged and
    /// are only relabelled with the other system's code.
    /// </summary>
    public class NopTransformation : Transformation
    {
        public NopTransformation(CrsDescription source, CrsDescription target)
            : base(source, target)
        {
        }

        public override string Description => "No transformation required";

        public override Coordinate Forward(Coordinate coordinate)
        {
            coordinate.CrsCode = Target.CrsCode;
            return coordinate;
        }

        public override Coordinate Reverse(Coordinate coordinate)
        {
            coordinate.CrsCode = Source.CrsCode;
            return coordinate;
        }
    }
}
