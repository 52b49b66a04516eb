// Stand-in for Infragistics: an image embedded in a report definition.
namespace Infragistics.Reports.Engine;

public class EmbeddedImage
{
    public string Name { get; set; }

    public byte[] ImageData { get; set; }
}
