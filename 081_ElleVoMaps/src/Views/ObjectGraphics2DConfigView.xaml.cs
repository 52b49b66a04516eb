/*
 * User control whose constructor builds its XAML-declared content, with no other code here.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class ObjectGraphics2DConfigView : UserControl
    {
        public ObjectGraphics2DConfigView()
        {
            InitializeComponent();
        }
    }
}
