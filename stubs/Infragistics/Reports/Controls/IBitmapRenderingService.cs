// Stand-in for Infragistics: renders report items (charts) to bitmaps for the exporters.
using System.Windows.Media.Imaging;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Controls;

public interface IBitmapRenderingService
{
    /// <summary>Whether the bitmaps this service returns must be encoded on the UI thread.</summary>
    bool RequiresUiThread { get; }

    BitmapSource Render(ReportItem item);
}
