/*
 * Creates five 16-pixel Font Awesome status icons once, in the static constructor, for the
 * dashboard's status items to share.
 */
using ElleVo.ResourceLibrary.fa;
using System.Windows.Media;

namespace ElleVo.IO.PosMv.ViewModels
{
    /// <summary>
    /// Image resources for POSMV status indicators
    /// </summary>
    internal static class Images
    {
        /// <summary>
        /// Each image is frozen, which makes it read-only so one instance can be shared across
        /// threads and bindings.
        /// </summary>
        static Images()
        {
            BadStatusImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.TimesCircle, Brushes.Red, 16);
            BadStatusImage.Freeze();
            WarningStatusImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.ExclamationTriangle, Brushes.Yellow, 16);
            WarningStatusImage.Freeze();
            // Pending uses a yellow circle, distinct from the yellow triangle of the warning
            // image.
            PendingStatusImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.Circle, Brushes.Yellow, 16);
            PendingStatusImage.Freeze();
            OkStatusImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.CheckCircle, Brushes.Green, 16);
            OkStatusImage.Freeze();
            NoDataStatusImage = ImageAwesome.CreateImageSource(FontAwesomeIcon.Ban, Brushes.Gray, 16);
            NoDataStatusImage.Freeze();
        }

        public static ImageSource BadStatusImage { get; }

        public static ImageSource OkStatusImage { get; }

        public static ImageSource WarningStatusImage { get; }

        public static ImageSource PendingStatusImage { get; }

        public static ImageSource NoDataStatusImage { get; }
    }
}
