// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): GroupElement3D and GroupModel3D, elements that hold child elements.
using System.Linq;
using System.Windows.Markup;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    [ContentProperty("Children")]
    public abstract class GroupElement3D : Element3D
    {
        public ObservableElement3DCollection Children { get; } = new ObservableElement3DCollection();

        /// <summary>The box around the children's transformed boxes; empty without children.</summary>
        public override BoundingBox Bounds
        {
            get
            {
                var corners = Children.SelectMany(c => c.BoundsWithTransform.GetCorners()).ToArray();
                return corners.Length == 0 ? new BoundingBox() : BoundingBox.FromPoints(corners);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var child in Children.ToArray())
                {
                    child.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }

    public class GroupModel3D : GroupElement3D
    {
    }

    /// <summary>A group drawn over the rest of the scene.</summary>
    public class TopMostGroup3D : GroupModel3D
    {
        public bool EnableTopMost { get; set; } = true;
    }
}
