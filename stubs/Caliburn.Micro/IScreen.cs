// Stand-in for Caliburn.Micro 3.x: IScreen, the interface of a screen.
namespace Caliburn.Micro
{
    /// <summary>Denotes an instance which implements <see cref="IHaveDisplayName"/>, <see cref="IActivate"/>, <see cref="IDeactivate"/>, <see cref="IGuardClose"/> and <see cref="INotifyPropertyChangedEx"/>.</summary>
    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, IGuardClose, INotifyPropertyChangedEx
    {
    }
}
