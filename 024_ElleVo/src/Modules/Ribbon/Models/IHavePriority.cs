/*
 * Declares a read-only integer priority that ribbon model types can expose.
 */
namespace ElleVo.Modules.Ribbon.Models
{
    public interface IHavePriority
    {
        /// <summary>
        /// Implementers only need a getter, so callers cannot change the priority through this
        /// interface.
        /// </summary>
        int Priority { get; }
    }
}
