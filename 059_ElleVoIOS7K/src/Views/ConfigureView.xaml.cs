/*
 * Code-behind of the S7K ConfigureView; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.S7K.Views;

public partial class ConfigureView : UserControl
{
    public ConfigureView()
    {
        InitializeComponent();
    }
}
