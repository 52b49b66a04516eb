namespace Infragistics.Documents.Reports.Report.Text
{
    using System;
    using Infragistics.Documents.Reports;
    using Infragistics.Documents.Reports.Graphics;

	/// <summary>
	/// Rich text container. Content is appended in call order, and each Add call without a style
	/// parameter uses the current Style.
	/// </summary>
	internal interface IText
	{
        /// <summary>
        /// Gets or sets a current style.
        /// </summary>
        Style Style { get; set; }

        /// <summary>
        /// Gets or sets a heading of this text container.
        /// </summary>
        TextHeading Heading { get; set; }

        /// <summary>
        /// Gets or sets a caption of this text container.
        /// </summary>
        string Caption { get; set; }

        /// <summary>
        /// Gets or sets an alignment of this text container.
        /// </summary>
        TextAlignment Alignment { get; set; }

        /// <summary>
        /// Gets or sets a line interval of this text container.
        /// </summary>
        float Interval { get; set; }

        /// <summary>
        /// Gets or sets indents of this text container.
        /// </summary>
        Indents Indents { get; set; }

        /// <summary>
        /// Gets or sets tabs of this text container.
        /// </summary>
        Tabs Tabs { get; set; }

        /// <summary>
        /// Gets or sets a line numbering of this text container.
        /// </summary>
        TextLineNumbering LineNumbering { get; set; }

        /// <summary>
        /// Gets or sets a first letter of this text container.
        /// </summary>
        FirstLetter FirstLetter { get; set; }

        /// <summary>
        /// Gets or sets a width of this text container.
        /// </summary>
        Width Width { get; set; }

        /// <summary>
        /// Gets of sets a height of this text container.
        /// </summary>
        Height Height { get; set; }

        /// <summary>
        /// Gets or sets borders of this text container.
        /// </summary>
        Borders Borders { get; set; }

        /// <summary>
        /// Gets or sets margins of this text container.
        /// </summary>
        Margins Margins { get; set; }

        /// <summary>
        /// Gets or sets inner paddings of this text container.
        /// </summary>
        Paddings Paddings { get; set; }

        /// <summary>
        /// Gets or sets a background of this text container.
        /// </summary>
        Background Background { get; set; }

        /// <summary>
        /// Gets or sets if container content can be divide within several pages.
        /// </summary>
        bool KeepSolid { get; set; }


        /// <summary>
        /// Adds a line breaking to the text.
        /// </summary>
        void AddLineBreak();

        /// <summary>
        /// Adds a character to the text using current style.
        /// </summary>
        /// <param name="ch">Adding character.</param>
        void AddContent(char ch);

        /// <summary>
        /// Adds a character to the text using given style.
        /// </summary>
        /// <param name="ch">Adding character.</param>
        /// <param name="style">Character style.</param>
        void AddContent(char ch, Style style);

        /// <summary>
        /// Adds a character to the text using current style and hyperlink.
        /// </summary>
        /// <param name="ch">Adding character.</param>
        /// <param name="hyperlink">Character hyperlink.</param>
        void AddContent(char ch, Hyperlink hyperlink);

        /// <summary>
        /// Adds a character to the text using given style and hyperlink.
        /// </summary>
        /// <param name="ch">Adding character.</param>
        /// <param name="style">Character style.</param>
        /// <param name="hyperlink">Character hyperlink.</param>
        void AddContent(char ch, Style style, Hyperlink hyperlink);

        /// <summary>
        /// Adds an array of characters to the text using current style.
        /// </summary>
        /// <param name="text">Array of characters.</param>
        void AddContent(char[] text);

        /// <summary>
        /// Adds an array of characters to the text using given style.
        /// </summary>
        /// <param name="text">Array of characters.</param>
        /// <param name="style">Characters style.</param>
        void AddContent(char[] text, Style style);

        /// <summary>
        /// Adds an array of characters to the text using specified hyperlink and current style.
        /// </summary>
        /// <param name="text">Array of characters.</param>
        /// <param name="hyperlink">Characters hyperlink.</param>
        void AddContent(char[] text, Hyperlink hyperlink);

        /// <summary>
        /// Adds an array of characters to the text using specified style and hyperlink.
        /// </summary>
        /// <param name="text">Array of characters.</param>
        /// <param name="style">Characters style.</param>
        /// <param name="hyperlink">Characters hyperlink.</param>
        void AddContent(char[] text, Style style, Hyperlink hyperlink);

        /// <summary>
        /// Adds a string to the text using current style.
        /// </summary>
        /// <param name="text">String.</param>
        void AddContent(string text);

        /// <summary>
        /// Adds a string to the text using specified style.
        /// </summary>
        /// <param name="text">String.</param>
        /// <param name="style">Characters style.</param>
        void AddContent(string text, Style style);

        /// <summary>
        /// Adds a string to the text using specified hyperlink and current style.
        /// </summary>
        /// <param name="text">String.</param>
        /// <param name="hyperlink">Characters hyperlink.</param>
        void AddContent(string text, Hyperlink hyperlink);

        /// <summary>
        /// Adds a string to the text using specified style and hyperlink.
        /// </summary>
        /// <param name="text">String.</param>
        /// <param name="style">Characters style.</param>
        /// <param name="hyperlink">Characters hyperlink.</param>
        void AddContent(string text, Style style, Hyperlink hyperlink);

        /// <summary>
        /// Adds an image to the text.
        /// </summary>
        /// <param name="image">Image.</param>
        void AddContent(Image image);

        /// <summary>
        /// Adds an image of specified size to the text.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="size">Image display size.</param>
        void AddContent(Image image, Size size);

        /// <summary>
        /// Adds an image to the text using specified image margins.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="indents">Image margins.</param>
        void AddContent(Image image, Indents indents);

        /// <summary>
        /// Adds an image to the text using specified alignment.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="alignment">Image alignment in text.</param>
        void AddContent(Image image, ImageAlignment alignment);

        /// <summary>
        /// Adds an image to the text using specified image margins and alignment.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="indents">Image margins.</param>
        /// <param name="alignment">Image alignment in text.</param>
        void AddContent(Image image, Indents indents, ImageAlignment alignment);

        /// <summary>
        /// Adds an image of specified size to the text using specified alignment.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="size">Image display size.</param>
        /// <param name="alignment">Image alignment in text.</param>
        void AddContent(Image image, Size size, ImageAlignment alignment);

        /// <summary>
        /// Adds an image of specified size to the text using specified image margins and alignment.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="size">Image display size.</param>
        /// <param name="indents">Image margins.</param>
        /// <param name="alignment">Image alignment in text.</param>
        void AddContent(Image image, Size size, Indents indents, ImageAlignment alignment);

        /// <summary>
        /// Adds an image of specified size to the text using specified alignment and hyperlink.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="size">Image display size.</param>
        /// <param name="alignment">Image alignment in text.</param>
        /// <param name="hyperlink">Image hyperlink.</param>
        void AddContent(Image image, Size size, ImageAlignment alignment, Hyperlink hyperlink);

        /// <summary>
        /// Adds an image of specified size to the text using specified image margins, alignment and hyperlink.
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="size">Image display size.</param>
        /// <param name="indents">Image margins.</param>
        /// <param name="alignment">Image alignment in text.</param>
        /// <param name="hyperlink">Image hyperlink.</param>
        void AddContent(Image image, Size size, Indents indents, ImageAlignment alignment, Hyperlink hyperlink);

        /// <summary>
        /// Adds an array of characters and normalize it.
        /// </summary>
        /// <param name="text">Array of characters.</param>
        void AddRichContent(char[] text);

        /// <summary>
        /// Adds a string and normalize it.
        /// </summary>
        /// <param name="text">String.</param>
        void AddRichContent(string text);

        /// <summary>
        /// Adds an array of characters and normalize it if specified.
        /// </summary>
        /// <param name="text">Array of characters.</param>
        /// <param name="normalize">Whether to normalize the characters.</param>
        void AddRichContent(char[] text, bool normalize);

        /// <summary>
        /// Adds a string and normalize it if specified.
        /// </summary>
        /// <param name="text">String.</param>
        /// <param name="normalize">Whether to normalize the string.</param>
        void AddRichContent(string text, bool normalize);

        /// <summary>
        /// Adds a merge code to the text.
        /// </summary>
        /// <param name="name">Merge code name.</param>
        void AddMergeCode(string name);

        /// <summary>
        /// Adds a merge code to the text using specified style.
        /// </summary>
        /// <param name="name">Merge code name.</param>
        /// <param name="style">Content style.</param>
        void AddMergeCode(string name, Style style);

        /// <summary>
        /// Adds a merge code to the text using specified hyperlink.
        /// </summary>
        /// <param name="name">Merge code name.</param>
        /// <param name="hyperlink">Content hyperlink.</param>
        void AddMergeCode(string name, Hyperlink hyperlink);

        /// <summary>
        /// Adds a merge code to the text using specified style and hyperlink.
        /// </summary>
        /// <param name="name">Merge code name.</param>
        /// <param name="style">Content style.</param>
        /// <param name="hyperlink">Content hyperlink.</param>
        void AddMergeCode(string name, Style style, Hyperlink hyperlink);

        /// <summary>
        /// Adds a date and time content to the text.
        /// </summary>
        /// <param name="format">Date and time format.</param>
        void AddDateTime(string format);

        /// <summary>
        /// Adds a date and time content using specified style.
        /// </summary>
        /// <param name="format">Date and time format.</param>
        /// <param name="style">Content style.</param>
        void AddDateTime(string format, Style style);

        /// <summary>
        /// Adds a date and time content using specified hyperlink.
        /// </summary>
        /// <param name="format">Date and time format.</param>
        /// <param name="hyperlink">Content hyperlink.</param>
        void AddDateTime(string format, Hyperlink hyperlink);

        /// <summary>
        /// Adds a date and time content using specified style and hyperlink.
        /// </summary>
        /// <param name="format">Date and time format.</param>
        /// <param name="style">Content style.</param>
        /// <param name="hyperlink">Content hyperlink.</param>
        void AddDateTime(string format, Style style, Hyperlink hyperlink);

        /// <summary>
        /// Adds a page number using default style.
        /// </summary>
        /// <param name="format">Page format.</param>
        void AddPageNumber(PageNumberFormat format);

        /// <summary>
        /// Adds a page number using specified style.
        /// </summary>
        /// <param name="format">Page format.</param>
        /// <param name="style">Content style.</param>
        void AddPageNumber(PageNumberFormat format, Style style);

        /// <summary>
        /// Adds a page number using specified hyperlink.
        /// </summary>
        /// <param name="format">Page format.</param>
        /// <param name="hyperlink">Content hyperlink.</param>
        void AddPageNumber(PageNumberFormat format, Hyperlink hyperlink);

        /// <summary>
        /// Adds a page number using specified style and hyperlink.
        /// </summary>
        /// <param name="format">Page format.</param>
        /// <param name="style">Content style.</param>
        /// <param name="hyperlink">Content hyperlink.</param>
        void AddPageNumber(PageNumberFormat format, Style style, Hyperlink hyperlink);

        /// <summary>
        /// Adds a leader using default style.
        /// </summary>
        /// <param name="format">Leader format.</param>
        void AddLeader(LeaderFormat format);

        /// <summary>
        /// Adds a leader using specified style.
        /// </summary>
        /// <param name="format">Leader format.</param>
        /// <param name="style">Content style.</param>
        void AddLeader(LeaderFormat format, Style style);

        /// <summary>
        /// Adds a leader using specified hyperlink.
        /// </summary>
        /// <param name="format">Leader format.</param>
        /// <param name="hyperlink">Content hyperlink.</param>
        void AddLeader(LeaderFormat format, Hyperlink hyperlink);

        /// <summary>
        /// Adds a leader using specified style and hyperlink.
        /// </summary>
        /// <param name="format">Leader format.</param>
        /// <param name="style">Content style.</param>
        /// <param name="hyperlink">Content hyperlink.</param>
        void AddLeader(LeaderFormat format, Style style, Hyperlink hyperlink);

        /// <summary>
        /// Adds a target to target in hyperlink.
        /// </summary>
        /// <param name="name">Target name.</param>
        void AddTarget(string name);

        /// <summary>
        /// Adds a target to target in hyperlink with specified name and caption.
        /// </summary>
        /// <param name="name">Target name.</param>
        /// <param name="caption">Target caption.</param>
        void AddTarget(string name, string caption);

        /// <summary>
        /// Clear the text.
        /// </summary>
        void Clear();

        /// <summary>
        /// Applies the specified pattern.
        /// </summary>
        void ApplyPattern(TextPattern pattern);

        /// <summary>
        /// Measures this instance of <see cref="Size"/>.
        /// </summary>
        Size Measure();

        /// <summary>
        /// Gets a structural parent of this object.
        /// </summary>
        object Parent { get; }

        /// <summary>
        /// Gets a resolved style of this text container.
        /// </summary>
        Style StyleResolved { get; }
	}
}
