// Stand-in for Autodesk AutoCAD (a CAD host): one line family of a hatch pattern.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class PatternDefinition
    {
        public double OffsetX { get; }

        public double OffsetY { get; }
    }
}
