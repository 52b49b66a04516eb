/*
 * Loads the markup of the algorithm warnings control; its constructor holds no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class AlgorithmWarningsView : UserControl
    {
        public AlgorithmWarningsView()
        {
            InitializeComponent();
        }
    }
}
