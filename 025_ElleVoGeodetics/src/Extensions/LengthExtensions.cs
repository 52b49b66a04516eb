using ElleVo.Common.Units;

namespace ElleVo.Geodetics.Extensions
{
    public static class LengthExtensions
    {
        /// <summary>
        /// Converts a grid length to a true length using the line scale factor.
        /// </summary>
        public static Length ToTrue(this Length gridLength, double lineScaleFactor)
        {
            // A line scale factor below 1 makes the true length longer than the grid length, e.g.
            // 1000 m grid at factor 0.9996 gives about 1000.4 m true.
            return gridLength.Divide(lineScaleFactor);
        }

        /// <summary>
        /// Converts a true length to a grid length using the line scale factor.
        /// </summary>
        public static Length ToGrid(this Length trueLength, double lineScaleFactor)
        {
            // Exact inverse of ToTrue, so a length converted to true and back returns the same
            // grid length.
            return trueLength.Multiply(lineScaleFactor);
        }
    }
}
