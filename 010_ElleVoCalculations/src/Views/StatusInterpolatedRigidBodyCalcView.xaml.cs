/*
 * Code-behind for a WPF user control whose constructor does nothing but load its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusInterpolatedRigidBodyCalcView : UserControl
    {
        public StatusInterpolatedRigidBodyCalcView()
        {
            InitializeComponent();
        }
    }
}
