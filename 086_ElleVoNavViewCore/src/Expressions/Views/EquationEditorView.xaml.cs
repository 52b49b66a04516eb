/*
 * WPF user control code-behind whose constructor only builds the XAML-defined visual tree and adds
 * no logic of its own.
 */
using ElleVo.Framework.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Expressions.Views
{
    /// <summary>
    /// Interaction logic for EquationEditorView.xaml
    /// </summary>
    public partial class EquationEditorView : UserControl
    {
        public EquationEditorView()
        {
            // Loads the control's XAML markup; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
