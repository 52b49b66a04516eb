using System.Windows;

namespace ElleVo.IO.ConfigurableOutput.Views
{
    /// <summary>
    /// Dictionary
    /// </summary>
    public partial class Dictionary : ResourceDictionary 
    {
    }
}
