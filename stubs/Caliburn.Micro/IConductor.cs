// Stand-in for Caliburn.Micro 3.x: IConductor, an instance that conducts items.
namespace Caliburn.Micro
{
    /// <summary>Denotes an instance which conducts other objects by managing an ActiveItem and maintaining a strict lifecycle.</summary>
    public interface IConductor : IParent, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>Deactivates the specified item.</summary>
        /// <param name="item">The item to close.</param>
        /// <param name="close">Indicates whether or not to close the item after deactivating it.</param>
        void DeactivateItem(object item, bool close);
    }
}
