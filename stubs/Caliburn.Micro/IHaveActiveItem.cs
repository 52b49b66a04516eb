// Stand-in for Caliburn.Micro 3.x: IHaveActiveItem, an instance that maintains an active item.
namespace Caliburn.Micro
{
    /// <summary>Denotes an instance which maintains an active item.</summary>
    public interface IHaveActiveItem
    {
        /// <summary>The currently active item.</summary>
        object ActiveItem { get; set; }
    }
}
