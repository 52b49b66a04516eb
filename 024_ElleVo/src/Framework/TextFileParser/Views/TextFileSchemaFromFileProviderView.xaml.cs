/*
 * Code-behind that only loads the markup of the schema-from-file provider view through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Framework.TextFileParser.Views
{
    public partial class TextFileSchemaFromFileProviderView : UserControl
    {
        public TextFileSchemaFromFileProviderView()
        {
            InitializeComponent();
        }
    }
}
