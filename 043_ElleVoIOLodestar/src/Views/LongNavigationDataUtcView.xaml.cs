/*
 * Loads the markup of the long navigation data UTC view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class LongNavigationDataUtcView : UserControl
    {
        public LongNavigationDataUtcView()
        {
            InitializeComponent();
        }
    }
}
