namespace Infragistics.Documents.Reports.XPS
{
    using System;

    /// <summary>
    /// Represents an interface for setting XPS document info.
    /// </summary>
    internal interface IXpsInfo
	{
        /// <summary>
        /// Gets or sets the document category.
        /// </summary>
        string Category { get; set; }

        /// <summary>
        /// Gets or sets the document Creator.
        /// </summary>
        string Creator { get; set; }

        /// <summary>
        /// Gets or sets the document title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the document subject.
        /// </summary>
        string Subject { get; set; }

        /// <summary>
        /// Gets or sets document description.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets document keywords.
        /// </summary>
        string Keywords { get; set; }

        /// <summary>
        /// Gets or sets the document Language.
        /// </summary>
        string Language { get; set; }

        /// <summary>
        /// Gets or sets the document Content.
        /// </summary>
        string Content { get; set; }

        /// <summary>
        /// Gets or sets the document Status.
        /// </summary>
        string Status { get; set; }

        /// <summary>
        /// Gets or sets the document Version.
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Gets or sets the document Identifier.
        /// </summary>
        string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the document Created.
        /// </summary>
        DateTime Created { get; set; }

        /// <summary>
        /// Gets or sets the document Modified.
        /// </summary>
        DateTime Modified { get; set; }

        /// <summary>
        /// Stores a name and value pair that is not covered by the properties above.
        /// </summary>
        void AddProperty(string name, string value);
    }
}
