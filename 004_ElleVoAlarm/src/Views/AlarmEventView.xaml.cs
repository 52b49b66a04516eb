/*
 * WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Alarm.Views
{
    public partial class AlarmEventView : UserControl
    {
        public AlarmEventView()
        {
            InitializeComponent();
        }
    }
}
