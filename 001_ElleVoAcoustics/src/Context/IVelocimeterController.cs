/*
 * Declares an empty interface for velocimeter controllers; it has no members yet.
 */
namespace ElleVo.Acoustics.Context
{
    public interface IVelocimeterController
    {
    }
}
