/*
 * Code-behind for a XAML resource dictionary. The device creates and caches one shared instance.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.IO.IxmebexPSONALL.Views
{
  /// <summary>
  /// Interaction logic for Dictionary.xaml
  /// </summary>
  public partial class Dictionary : ResourceDictionary
  {
    public Dictionary()
    {
      // Loads the dictionary's resources from its XAML markup.
      InitializeComponent();
    }
  }
}
