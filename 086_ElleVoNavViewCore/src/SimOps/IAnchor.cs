/*
 * A uniquely named anchor with a fairlead offset and a geographic position.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.SimOps
{
    public interface IAnchor : IUniqueName
    {
        IReferenceOffset Fairlead { get; }
        Geographic2D Geographic2D { get; }
    }
}
