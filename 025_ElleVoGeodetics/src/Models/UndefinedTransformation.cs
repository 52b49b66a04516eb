using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Models
{
    /// <summary>
    /// Stands between two reference systems for which no transformation has been chosen or found:
    /// converting through it is refused.
    /// </summary>
    public class UndefinedTransformation : Transformation
    {
        public UndefinedTransformation(CrsDescription source, CrsDescription target)
            : base(source, target)
        {
        }

        public override string Description => "Not defined";

        public override Coordinate Forward(Coordinate coordinate)
        {
            throw new ReprojectionException($"No transformation is defined from {Source} to {Target}");
        }

        public override Coordinate Reverse(Coordinate coordinate)
        {
            throw new ReprojectionException($"No transformation is defined from {Target} to {Source}");
        }
    }
}
