using System.Windows;
using System.Windows.Media;

namespace ElleVo.Video.ViewModels
{
	internal partial class VideoViewModel
	{
		/// <summary>
		/// While the D3DImage has a front buffer, preview surfaces are taken from the preview's
		/// "wpf_nextframe" events and copied to the image on each composition render; when the
		/// buffer is lost (device lost, locked screen) both hooks are removed. Each hook is
		/// removed before it is added, so running the handler by hand never subscribes twice.
		/// </summary>
		private void OnD3DImageIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (Preview != null)
			{
				Preview.OnEventSafe -= OnPreviewEventSafe;
			}
			CompositionTarget.Rendering -= OnCompositionTargetRendering;

			if (d3DImage.IsFrontBufferAvailable)
			{
				if (Preview != null)
				{
					Preview.OnEventSafe += OnPreviewEventSafe;
				}
				CompositionTarget.Rendering += OnCompositionTargetRendering;
			}
		}
	}
}
