/*
 * User control whose constructor builds the content its XAML markup declares.
 */
using System.Windows.Controls;

namespace ElleVo.Maps.Views
{
    public partial class TextGraphicConfigView : UserControl
    {
        public TextGraphicConfigView()
        {
            InitializeComponent();
        }
    }
}
