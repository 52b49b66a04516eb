/*
 * WPF user control code-behind whose constructor just loads the markup-defined content.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;

#endregion

namespace ElleVo.Modules.Menu.Views
{
    public partial class MenuView : UserControl
    {
        public MenuView()
        {
            // Builds the element tree from the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
