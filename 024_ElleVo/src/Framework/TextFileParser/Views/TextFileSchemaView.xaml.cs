/*
 * Code-behind that only loads the schema view's markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Framework.TextFileParser.Views
{
    public partial class TextFileSchemaView : UserControl
    {
        public TextFileSchemaView()
        {
            InitializeComponent();
        }
    }
}
