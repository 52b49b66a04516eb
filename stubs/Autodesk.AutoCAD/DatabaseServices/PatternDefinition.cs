// Stand-in for Autodesk AutoCAD (a CAD host): one line family of a hatch pattern.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class PatternDefinition
    {
        public PatternDefinition(double angle, double baseX, double baseY, double offsetX, double offsetY)
        {
            Angle = angle;
            BaseX = baseX;
            BaseY = baseY;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public double Angle { get; }

        public double BaseX { get; }

        public double BaseY { get; }

        public double OffsetX { get; }

        public double OffsetY { get; }
    }
}
