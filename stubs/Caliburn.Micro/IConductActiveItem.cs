// Stand-in for Caliburn.Micro 3.x: IConductActiveItem, a conductor with an active item.
namespace Caliburn.Micro
{
    /// <summary>An <see cref="IConductor"/> that also implements <see cref="IHaveActiveItem"/>.</summary>
    public interface IConductActiveItem : IConductor, IHaveActiveItem
    {
    }
}
