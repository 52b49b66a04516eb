using System.Windows;
using System.Windows.Controls;
using ElleVo.Common.Events;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Usbl.Views
{
    /// <summary>
    /// Hosts the configuration wizard's pages with Back, Next, Finish and Cancel. When the wizard
    /// asks to close, the hosting window closes with the wizard's DialogResult.
    /// </summary>
    public partial class ConfigWizardView : UserControl
    {
        public ConfigWizardView()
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
            var window = Window.GetWindow(this);
            if (window == null)
            {
                return;
            }

            var viewModel = sender as ViewModelBase;
            if (viewModel?.DialogResult != null && IsModal(window))
            {
                window.DialogResult = viewModel.DialogResult;
            }
            else
            {
                window.Close();
            }
        }

        private static bool IsModal(Window window)
        {
            // DialogResult may only be set on a window shown with ShowDialog.
            return System.Windows.Interop.ComponentDispatcher.IsThreadModal;
        }
    }
}
