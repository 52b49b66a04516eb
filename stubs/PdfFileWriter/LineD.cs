// Stand-in for PdfFileWriter: a straight line between two points in user units (origin bottom left).
namespace PdfFileWriter;

public class LineD
{
	public LineD(double x1, double y1, double x2, double y2)
	{
		X1 = x1;
		Y1 = y1;
		X2 = x2;
		Y2 = y2;
	}

	public double X1 { get; }
	public double Y1 { get; }
	public double X2 { get; }
	public double Y2 { get; }
}
