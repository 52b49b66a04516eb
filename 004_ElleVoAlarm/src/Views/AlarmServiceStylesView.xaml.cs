/*
 * WPF user control whose constructor does no more than load its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Alarm.Views
{
    public partial class AlarmServiceStylesView : UserControl
    {
        public AlarmServiceStylesView()
        {
            InitializeComponent();
        }
    }
}
