/*
 * Loads the markup of the built-in self-test sentence view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class BuiltInSelfTestSentenceView : UserControl
    {
        public BuiltInSelfTestSentenceView()
        {
            InitializeComponent();
        }
    }
}
