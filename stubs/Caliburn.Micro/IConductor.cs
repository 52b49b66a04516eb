// Stand-in for Caliburn.Micro 3.x: IConductor, an instance that conducts items.
using System;

namespace Caliburn.Micro
{
    /// <summary>Denotes an instance which conducts other objects by managing an ActiveItem and maintaining a strict lifecycle.</summary>
    public interface IConductor : IParent, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>Activates the specified item.</summary>
        void ActivateItem(object item);

        /// <summary>Deactivates the specified item.</summary>
        /// <param name="item">The item to close.</param>
        /// <param name="close">Indicates whether or not to close the item after deactivating it.</param>
        void DeactivateItem(object item, bool close);

        /// <summary>Occurs when an activation request is processed.</summary>
        event EventHandler<ActivationProcessedEventArgs> ActivationProcessed;
    }
}
