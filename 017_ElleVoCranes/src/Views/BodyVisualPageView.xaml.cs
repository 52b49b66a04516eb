/*
 * Loads this user control's XAML layout through InitializeComponent; no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.Cranes.Views
{
    public partial class BodyVisualPageView : UserControl
    {
        public BodyVisualPageView()
        {
            InitializeComponent();
        }
    }
}
