/*
 * Creates four 16-unit icon images once, in the static constructor (a green check, an orange
 * warning, a red cross and a yellow question mark), and exposes them as read-only shared status
 * images.
 */
using System.Windows.Media;
using ElleVo.ResourceLibrary.fa;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal static class Images
    {
        static Images()
        {
            OkImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.CheckCircle, Brushes.Green, 16.0);
            // Freezing makes each image immutable, so WPF can share it across bindings and
            // threads.
            OkImage.Freeze();

            WarningImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.ExclamationTriangle, Brushes.Orange, 16.0);
            WarningImage.Freeze();

            FailImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.TimesCircle, Brushes.Red, 16.0);
            FailImage.Freeze();

            UnknownImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.Question, Brushes.Yellow, 16.0);
            UnknownImage.Freeze();
        }

        public static ImageSource OkImage { get; }
        public static ImageSource WarningImage { get; }
        public static ImageSource FailImage { get; }
        public static ImageSource UnknownImage { get; }
    }
}
