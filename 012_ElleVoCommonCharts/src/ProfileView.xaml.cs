/*
 * WPF user control; its constructor only loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Common.Charts
{
    public partial class ProfileView : UserControl
    {
        public ProfileView()
        {
            InitializeComponent();
        }
    }
}
