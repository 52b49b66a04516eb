/*
 * Code-behind for the weld selection window. When a weld is chosen, it finds the enclosing
 * WindowExt and sets its DialogResult to true, accepting the dialog.
 */
using ElleVo.Common.Expressions;
using ElleVo.Geodetics.Extensions;
using System.Windows;

namespace ElleVo.Pipelines.ViewModels
{
    /// <summary>
    /// Interaction logic for AnchorPipeTallySectionWindow.xaml
    /// </summary>
    public partial class AnchorPipeTallySectionWindow : Window
    {
        public AnchorPipeTallySectionWindow()
        {
            InitializeComponent();
        }

        private void OnWeldSelected(object sender, RoutedEventArgs e)
        {
            // If no WindowExt parent is found, or it is null, the event does nothing.
            if (FrameworkHelper.TryFindParent(sender, out WindowExt window))
                if (window != null)
                    window.DialogResult = true;
        }
    }
}
