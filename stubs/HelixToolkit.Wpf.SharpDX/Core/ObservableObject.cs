// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): ObservableObject, the property-change base of geometries and materials.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When set, property setters store the value without raising PropertyChanged.
        /// </summary>
        public bool DisablePropertyChangedEvent { get; set; }

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (!DisablePropertyChangedEvent)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool Set<T>(ref T backingField, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value))
            {
                return false;
            }

            backingField = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
