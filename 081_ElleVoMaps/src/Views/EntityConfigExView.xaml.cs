/*
 * User control code-behind that builds the XAML-declared elements in its constructor.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class EntityConfigExView : UserControl
    {
        public EntityConfigExView()
        {
            InitializeComponent();
        }
    }
}
