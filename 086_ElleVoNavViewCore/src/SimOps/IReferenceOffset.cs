/*
 * A uniquely named Engineering3D offset.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.SimOps
{
    public interface IReferenceOffset : IUniqueName
    {
        Engineering3D Offset { get; }
    }
}
