/*
 * A uniquely named item with nullable Rect3D bounds.
 */
using System.Windows.Media.Media3D;

namespace ElleVo.Common.Interfaces
{
    public interface ISupportsSelect : IUniqueName
    {
        Rect3D? Bounds { get; }
    }
}
