/*
 * WPF user control; its constructor loads the matching XAML layout and nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class EntityConfigView : UserControl
    {
        public EntityConfigView()
        {
            InitializeComponent();
        }
    }
}
