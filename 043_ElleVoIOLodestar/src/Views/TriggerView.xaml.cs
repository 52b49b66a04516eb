/*
 * Loads the trigger view markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class TriggerView : UserControl
    {
        public TriggerView()
        {
            InitializeComponent();
        }
    }
}
