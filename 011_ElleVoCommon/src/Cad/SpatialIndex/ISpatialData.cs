/*
 * Exposes an item's bounding Envelope as a ref readonly return, so callers cannot assign through
 * it.
 */
namespace ElleVo.Common.Cad.SpatialIndex
{
    public interface ISpatialData
    {
        ref readonly Envelope Envelope { get; }
    }
}
