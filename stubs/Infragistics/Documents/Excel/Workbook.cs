// Stand-in for Infragistics: an Excel workbook; Save writes it through ClosedXML.
using System;
using System.IO;

namespace Infragistics.Documents.Excel;

/// <summary>
/// A workbook kept in memory. <see cref="Save(Stream)"/> writes it as an Office Open XML workbook (.xlsx) through
/// ClosedXML, whatever the <see cref="CurrentFormat"/>: no served package writes the binary 97-2003 format.
/// </summary>
public partial class Workbook
{
    /// <summary>The width, in pixels, of the widest digit of the default font (Calibri 11).</summary>
    internal const double MaxDigitWidthInPixels = 7.0;

    public Workbook(WorkbookFormat format)
    {
        CurrentFormat = format;
        Worksheets = new WorksheetCollection(this);
    }

    public WorkbookFormat CurrentFormat { get; }

    public WorksheetCollection Worksheets { get; }

    /// <summary>Converts a column width in 1/256 of the default font's character width to pixels.</summary>
    public double CharacterWidth256thsToPixels(double characterWidth256ths)
    {
        return characterWidth256ths / 256.0 * MaxDigitWidthInPixels;
    }

    /// <summary>Converts a width in pixels to 1/256 of the default font's character width.</summary>
    public double PixelsToCharacterWidth256ths(double pixels)
    {
        return pixels / MaxDigitWidthInPixels * 256.0;
    }

    public void Save(Stream stream)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        ClosedXmlWriter.Write(this, stream);
    }

    public void Save(string fileName)
    {
        using (var stream = File.Create(fileName))
        {
            Save(stream);
        }
    }
}
