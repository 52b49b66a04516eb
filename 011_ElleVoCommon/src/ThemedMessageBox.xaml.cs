using System.Windows;
using ElleVo.Common.Events;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common
{
    /// <summary>
    /// The window of ThemedMessageBoxViewModel.Show: shows the message, the image and the buttons
    /// of its view model (the DataContext), and closes when the view model asks to close.
    /// </summary>
    public partial class ThemedMessageBox : Window
    {
        public ThemedMessageBox()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ViewModelBase oldViewModel)
            {
                oldViewModel.CloseRequest -= OnCloseRequest;
            }

            if (e.NewValue is ViewModelBase newViewModel)
            {
                newViewModel.CloseRequest += OnCloseRequest;
            }
        }

        private void OnCloseRequest(object sender, CloseRequestEventArgs e)
        {
            Close();
        }
    }
}
