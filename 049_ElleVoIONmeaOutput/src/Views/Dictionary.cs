using System.Windows;

namespace ElleVo.IO.NmeaOutput.Views
{
    /// <summary>
    /// The resources the device exposes through its Resources property; the output has no
    /// templates of its own.
    /// </summary>
    public class Dictionary : ResourceDictionary
    {
    }
}
