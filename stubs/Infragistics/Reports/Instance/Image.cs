// Stand-in for Infragistics: an image item of a report instance.
namespace Infragistics.Reports.Instance;

public class Image : ReportItem
{
    /// <summary>The image data, when the image is given inline.</summary>
    public byte[] ImageBytes { get; set; }

    /// <summary>The name of an image embedded in the report.</summary>
    public string ImageName { get; set; }

    /// <summary>A file path, web address or pack URI of the image.</summary>
    public string ImageUrl { get; set; }

    public ImageSizing Sizing { get; set; }
}
