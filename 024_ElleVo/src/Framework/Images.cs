using System.Windows.Media;
using ElleVo.ResourceLibrary.fa;

namespace ElleVo.Framework
{
    /// <summary>
    /// Shared status icons, created once for the whole process and frozen so that any thread and
    /// many bindings can use the same instances.
    /// </summary>
    public static class Images
    {
        static Images()
        {
            OkImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.CheckCircle, Brushes.Green, 16.0);
            OkImage.Freeze();

            FailImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.TimesCircle, Brushes.Red, 16.0);
            FailImage.Freeze();

            TriggeredImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.ExclamationTriangle, Brushes.Red, 16.0);
            TriggeredImage.Freeze();
        }

        public static ImageSource OkImage { get; }
        public static ImageSource FailImage { get; }
        public static ImageSource TriggeredImage { get; }
    }
}
