/*
 * Builds a red cross and a green check icon of size 16 once, for all status views; Freeze makes
 * each image immutable so it can be shared across threads.
 */
using System.Windows.Media;
using ElleVo.ResourceLibrary.fa;

namespace ElleVo.NetworkService.ViewModels
{
	internal static class Images
	{
		public static ImageSource ErrorImage { get; }

		public static ImageSource OkImage { get; }

		static Images()
		{
			ErrorImage = ImageAwesome.CreateImageSource( FontAwesomeIcon.TimesCircle, Brushes.Red, 16 );
			ErrorImage.Freeze();

			OkImage = ImageAwesome.CreateImageSource( FontAwesomeIcon.CheckCircle, Brushes.Green, 16 );
			OkImage.Freeze();
		}
	}
}
