/*
 * Declares a reference system identified only by an integer Id.
 */
namespace ElleVo.Geodetics
{
    public interface ICoordinateReferenceSystem
    {
        int Id { get; }
    }
}
