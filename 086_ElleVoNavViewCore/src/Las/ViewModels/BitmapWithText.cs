using System.Windows.Media;

namespace ElleVo.NavViewCore.Las.ViewModels
{
    /// <summary>
    /// One waterfall image with the caption shown beside it.
    /// </summary>
    public class BitmapWithText
    {
        public ImageSource ImageSource { get; set; }
        public Transform RenderTransform { get; set; }
        public string DisplayText { get; set; }
    }
}
