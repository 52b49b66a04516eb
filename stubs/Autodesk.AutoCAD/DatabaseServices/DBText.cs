// Stand-in for Autodesk AutoCAD (a CAD host): single-line text. With a justification other than BaseLeft, the alignment
// point is its anchor.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBText : Entity
    {
        public Point3d Position { get; set; }

        public Point3d AlignmentPoint { get; set; }

        public AttachmentPoint Justify { get; set; } = AttachmentPoint.BaseLeft;

        public double Height { get; set; }

        /// <summary>
        /// Radians, counterclockwise from the X axis.
        /// </summary>
        public double Rotation { get; set; }

        public string TextString { get; set; }

        public ObjectId TextStyleId { get; set; }

        /// <summary>
        /// AutoCAD moves Position to fit the justification from the font's metrics; the stand-in has no fonts,
        /// so both points stay as set and are written as they are.
        /// </summary>
        public void AdjustAlignment(Database database)
        {
        }

        public override string ToString() =>
            Describe($"Text={TextString}\tJustify={Justify}\tAlignmentPoint={F(AlignmentPoint)}\tPosition={F(Position)}\tHeight={F(Height)}\tRotation={F(Rotation)}");
    }
}
