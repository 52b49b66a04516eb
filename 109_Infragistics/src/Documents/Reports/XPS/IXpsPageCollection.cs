namespace Infragistics.Documents.Reports.XPS
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a collection of pages in the XPS document.
    /// </summary>
    internal interface IXpsPageCollection : IEnumerable<IXpsPage>
	{
        /// <summary>
        /// Gets the total number of elements in the collection.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the element with the specified index.
        /// </summary>
        IXpsPage this[int index] { get; }
	}
}
