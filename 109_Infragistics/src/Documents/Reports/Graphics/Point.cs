/*
 * Declares an empty class with no fields, constructors or methods.
 */
namespace Infragistics.Documents.Reports.Graphics
{
	internal class Point
	{
	}
}
