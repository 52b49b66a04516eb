// Stand-in for Infragistics: a picture on a worksheet.
using System;

namespace Infragistics.Documents.Excel;

public class WorksheetImage : WorksheetShape
{
    public WorksheetImage(System.Drawing.Image image)
    {
        Image = image ?? throw new ArgumentNullException(nameof(image));
    }

    public System.Drawing.Image Image { get; }
}
