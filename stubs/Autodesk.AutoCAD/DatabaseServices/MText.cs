// Stand-in for Autodesk AutoCAD (a CAD host): multiline text.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class MText : Entity
    {
        public Point3d Location { get; set; }

        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;

        public double TextHeight { get; set; }

        /// <summary>
        /// Radians, counterclockwise from the X axis.
        /// </summary>
        public double Rotation { get; set; }

        public string Contents { get; set; }

        public ObjectId TextStyleId { get; set; }

        public override string ToString() =>
            Describe($"Contents={Contents?.Replace("\r", "\\r").Replace("\n", "\\n")}\tAttachment={Attachment}\tLocation={F(Location)}\tHeight={F(TextHeight)}\tRotation={F(Rotation)}");
    }
}
