// Stand-in for Infragistics: how an image item fits its bounds.
namespace Infragistics.Reports.Instance;

public enum ImageSizing
{
    AutoSize,
    ClipToBounds,
    Stretch,
    ScaleToFit,
    Fit,
}
