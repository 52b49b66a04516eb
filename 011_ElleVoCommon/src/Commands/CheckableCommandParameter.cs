/*
 * Pairs a parameter object with a checked flag and raises PropertyChanged, carrying the property's
 * name, whenever either value changes.
 */
namespace ElleVo.Common.Commands
{
    public class CheckableCommandParameter : ICheckableCommandParameter, System.ComponentModel.INotifyPropertyChanged
    {
        private object parameter;
        public object Parameter
        {
            get
            {
                return parameter;
            }
            set
            {
                // With object operands this compares references, so reassigning the same instance
                // is ignored, but separately boxed equal values such as 5 and 5 count as a change.
                if (this.parameter == value)
                {
                    return;
                }
                this.parameter = value;
                this.OnPropertyChanged(nameof(this.Parameter));
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                // Returning early on an unchanged value avoids redundant notifications.
                if (this.isChecked == value)
                {
                    return;
                }
                this.isChecked = value;
                this.OnPropertyChanged(nameof(this.IsChecked));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs ea)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, ea);
            }
        }

        /// <summary>
        /// Wraps the name in event args for the protected overload, which subclasses can call
        /// directly.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
