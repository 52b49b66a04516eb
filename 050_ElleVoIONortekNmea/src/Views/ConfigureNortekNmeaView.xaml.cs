/*
 * Ties a view model's DialogResult to the window around this control: each DataContext change
 * moves the PropertyChanged handler from the old view model to the new one, and a non-null
 * DialogResult is copied to the enclosing window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.NortekNmea.Views
{
    /// <summary>
    /// Settings of the Nortek NMEA decoder. When the view model sets its DialogResult (OK), the
    /// hosting dialog window closes with that result.
    /// </summary>
    public partial class ConfigureNortekNmeaView : UserControl
    {
        public ConfigureNortekNmeaView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the previous view model stops it from setting this window's result after
            // the DataContext has moved on.
            if (e.OldValue is INotifyPropertyChanged oldViewModel)
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            if (e.NewValue is INotifyPropertyChanged newViewModel)
                newViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ViewModelBase.DialogResult) || !(sender is ViewModelBase viewModel) || viewModel.DialogResult == null)
                return;

            var window = Window.GetWindow(this);
            // GetWindow gives null while the control sits in no window, and the result is then
            // dropped.
            if (window != null)
                window.DialogResult = viewModel.DialogResult;
        }
    }
}
