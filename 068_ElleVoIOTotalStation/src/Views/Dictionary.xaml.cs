/*
 * Code-behind for the resource dictionary that TotalStation creates once and returns as its
 * Resources.
 */
using System.Windows;

namespace ElleVo.IO.TotalStation.Views
{
    public partial class Dictionary : ResourceDictionary
    {
        public Dictionary()
            : base()
        {
        }
    }
}
