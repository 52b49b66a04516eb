// Stand-in for Caliburn.Micro 3.x: INotifyPropertyChangedEx, property change notification that can be suspended.
using System.ComponentModel;

namespace Caliburn.Micro
{
    /// <summary>
    /// Extends <see cref="INotifyPropertyChanged"/> so that change notifications can be raised on
    /// demand and suspended.
    /// </summary>
    public interface INotifyPropertyChangedEx : INotifyPropertyChanged
    {
        /// <summary>Enables/disables property change notification.</summary>
        bool IsNotifying { get; set; }

        /// <summary>Notifies subscribers of the property change.</summary>
        void NotifyOfPropertyChange(string propertyName);

        /// <summary>Raises a change notification indicating that all bindings should be refreshed.</summary>
        void Refresh();
    }
}
