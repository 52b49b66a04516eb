/*
 * Bookmark tree: AddBookmark adds a child at a page index and position and returns it for further
 * nesting.
 */
namespace Infragistics.Documents.Reports.XPS
{
	internal interface IBookmark
	{

        IBookmark AddBookmark(int pageIndex, float x, float y, string title);
    }
}
