namespace ElleVo.Common.Charts.ViewModels
{
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// The helper context is used as an additional layer to a view instance. It allows you
    /// to attach other views to the same data context without having their content layout
    /// interfere with the main view.
    /// </summary>
    public class HelperContext : INotifyPropertyChanged
    {
        /// <summary> The outer context provides the data context for the shared views.</summary>
        private object _outerContext;
        /// <summary>
        /// The owner form element provides the element that the business logic of the helper
        /// will affect.
        /// </summary>
        private FrameworkElement _owner;

        /// <summary>
        /// Gets or sets the outer context for the shared helper views.
        /// </summary>
        public object OuterContext
        {
            get { return _outerContext; }
            set
            {
                // No equality check is made, so every assignment raises a notification, even one
                // that sets the same value again, and null is accepted and passed on.
                _outerContext = value;
                RaisePropertyChanged(nameof(OuterContext));
            }
        }

        /// <summary>
        /// Gets or sets the owner that is affected by event handlers for the shared views.
        /// </summary>
        public FrameworkElement Owner
        {
            get { return _owner; }
            set
            {
                _owner = value;
                // Using nameof keeps the reported name matching the property if it is renamed,
                // which bindings depend on.
                RaisePropertyChanged(nameof(Owner));
            }
        }

        /// <summary>
        /// Handles change notifications for when a GUI related property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the property changed event for external subscribers.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void RaisePropertyChanged(string propertyName)
        {
            // The event field is null until the first handler subscribes, and invoking a null
            // delegate would throw a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
