namespace Infragistics.Documents.Reports.XPS
{
    using Infragistics.Documents.Reports.Graphics;

    /// <summary>
    /// Represents a interface of XPS document page to describe content.
    /// </summary>
    internal interface IXpsPage
	{
         /// <summary>
        /// Gets a page width in the document.
        /// </summary>
        float Width { get; }

        /// <summary>
        /// Gets a page heigh in the document.
        /// </summary>
        float Height { get; }

        /// <summary>
        /// Gets <b>IGraphics</b> object for rendering the page.
        /// </summary>
        IXpsGraphics Graphics { get; }

        /// <summary>
        /// Attach thumbnail for this page.
        /// </summary>
        /// <param name="image">Image which will be used as thumbnail.</param>
        void AttachThumbnail(Image image);
	}
}
