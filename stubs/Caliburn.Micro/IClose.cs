// Stand-in for Caliburn.Micro 3.x: IClose, an object that can be closed.
namespace Caliburn.Micro
{
    /// <summary>Denotes an object that can be closed.</summary>
    public interface IClose
    {
        /// <summary>Tries to close this instance.</summary>
        /// <param name="dialogResult">The dialog result.</param>
        void TryClose(bool? dialogResult = null);
    }
}
