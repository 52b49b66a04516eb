namespace ElleVo.Common.Charts
{
    using System.Windows.Controls;

    /// <summary>
    /// This little class exists solely to provide a handle to the visibility control on the hand (vPoint) tracking grid.
    /// </summary>
    public class VisibilityItem : ContentControl
    {
    }

}
