// Stand-in for Infragistics: text with paragraphs, as shapes hold it.
using System.Collections.Generic;

namespace Infragistics.Documents.Excel;

public class FormattedText
{
    public FormattedText(string text)
    {
        var value = text ?? string.Empty;
        foreach (var line in value.Replace("\r\n", "\n").Split('\n'))
        {
            Paragraphs.Add(new FormattedTextParagraph(line));
        }
    }

    /// <summary>The paragraphs, one for each line of the text.</summary>
    public IList<FormattedTextParagraph> Paragraphs { get; } = new List<FormattedTextParagraph>();

    public VerticalTextAlignment VerticalAlignment { get; set; }

    private readonly WorkbookFont _font = new WorkbookFont();

    /// <summary>Gets the font of the text from the character index on (the text keeps one font for all of it).</summary>
    public IWorkbookFont GetFont(int startIndex)
    {
        if (startIndex < 0)
        {
            throw new System.ArgumentOutOfRangeException(nameof(startIndex));
        }

        return _font;
    }

    public override string ToString()
    {
        var lines = new List<string>();
        foreach (var paragraph in Paragraphs)
        {
            lines.Add(paragraph.Text);
        }

        return string.Join("\n", lines);
    }
}

public class FormattedTextParagraph
{
    internal FormattedTextParagraph(string text)
    {
        Text = text;
    }

    public string Text { get; }

    public HorizontalTextAlignment Alignment { get; set; }
}
