/*
 * Code-behind for the start page control; the constructor just loads its markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureIxBlueInsStartView : UserControl
    {
        public ConfigureIxBlueInsStartView()
        {
            InitializeComponent();
        }
    }
}
