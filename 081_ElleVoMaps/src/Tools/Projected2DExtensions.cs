/*
 * Copies projected coordinates to the clipboard as CSV, either directly or wrapped in a result
 * that does the copy when it is executed.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework.Results;

namespace ElleVo.Maps.Tools;

internal static class Projected2DExtensions
{
    public static IEnumerable<IResult> CopyToClipboardResult(this IList<Projected2D> coordinates)
    {
        // The check runs when the iterator is enumerated, not when the method is called, and empty
        // input yields no result at all.
        if (coordinates == null || coordinates.Count == 0)
        {
            yield break;
        }

        yield return new LambdaResult(c => { ToClipboardAsCsv(coordinates); });
    }

    public static void ToClipboardAsCsv(this IList<Projected2D> coordinates)
    {
        if (coordinates == null || coordinates.Count == 0) return;
        var csv = new System.Text.StringBuilder();
        // The header takes the units and EPSG code from the first point only and applies them to
        // every row.
        csv.AppendLine(
            $"#E ({LengthUnits.GetUnit(coordinates[0].Easting.Units).Symbol}), N ({LengthUnits.GetUnit(coordinates[0].Northing.Units).Symbol}), EPSG:{coordinates[0].CrsCode}");
        foreach (var point in coordinates)
        {
            // Uses invariant culture with three decimals, so 1234.5 is written as 1234.500 even
            // where the culture uses a decimal comma.
            var line = System.FormattableString.Invariant($"{point.Easting.Projected2DValue:F3},{point.Northing.Projected2DValue:F3}");
            csv.AppendLine(line);
        }

        try
        {
            Clipboard.SetText(csv.ToString());
        }
        catch
        {
            // ignored
        }
    }
}
