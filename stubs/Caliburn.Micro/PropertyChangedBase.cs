// Stand-in for Caliburn.Micro 3.x: PropertyChangedBase, the base of all notifying models.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Caliburn.Micro
{
    /// <summary>
    /// A base class that implements the infrastructure for property change notification and
    /// automatically performs UI thread marshalling.
    /// </summary>
    [DataContract]
    public class PropertyChangedBase : INotifyPropertyChangedEx
    {
        public PropertyChangedBase()
        {
            IsNotifying = true;
        }

        /// <summary>Occurs when a property value changes.</summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Enables/disables property change notification. Not serialized.</summary>
        [Browsable(false)]
        public bool IsNotifying { get; set; }

        /// <summary>Raises a change notification indicating that all bindings should be refreshed.</summary>
        public virtual void Refresh()
        {
            NotifyOfPropertyChange(string.Empty);
        }

        /// <summary>Notifies subscribers of the property change (on the UI thread).</summary>
        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            if (IsNotifying && PropertyChanged != null)
            {
                Execute.OnUIThread(() => OnPropertyChanged(new PropertyChangedEventArgs(propertyName)));
            }
        }

        /// <summary>Notifies subscribers of the property change.</summary>
        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(property.GetMemberInfo().Name);
        }

        /// <summary>Raises the <see cref="PropertyChanged" /> event directly.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Sets a backing field value and, if it changed, notifies of the property change.
        /// </summary>
        /// <returns>True if the value changed.</returns>
        public virtual bool Set<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return false;
            }

            oldValue = newValue;
            NotifyOfPropertyChange(propertyName ?? string.Empty);
            return true;
        }
    }
}
