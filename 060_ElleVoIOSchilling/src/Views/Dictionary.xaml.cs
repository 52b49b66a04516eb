using System.Windows;

namespace ElleVo.IO.Schilling.Views
{
    /// <summary>
    /// Interaction logic for Dictionary.xaml
    /// </summary>
    public partial class Dictionary : ResourceDictionary
    {
        /// <summary>
        /// Loads the resource dictionary defined in Dictionary.xaml.
        /// </summary>
        public Dictionary()
        {
            InitializeComponent();
        }
    }
}
