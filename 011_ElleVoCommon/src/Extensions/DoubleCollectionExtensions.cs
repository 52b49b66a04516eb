using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ElleVo.Common.Extensions;

/// <summary>
/// Dash arrays (DoubleCollection, as in DashStyle.Dashes) offered for lines.
/// </summary>
public static class DoubleCollectionExtensions
{
    /// <summary>
    /// The dash arrays of WPF's system dash styles: solid, dash, dot, dash-dot and dash-dot-dot.
    /// </summary>
    public static IEnumerable<DoubleCollection> SystemDashes => new[]
    {
        DashStyles.Solid.Dashes,
        DashStyles.Dash.Dashes,
        DashStyles.Dot.Dashes,
        DashStyles.DashDot.Dashes,
        DashStyles.DashDotDot.Dashes,
    };

    /// <summary>
    /// The system dash array (SystemDashes) nearest to the given one, so that a list of system
    /// dashes shows it as selected: the one with the same number of entries and the smallest sum of
    /// squared differences; solid for an empty or unmatched array.
    /// </summary>
    public static DoubleCollection MatchToSystemDash(this DoubleCollection dashes)
    {
        var systemDashes = SystemDashes.ToList();
        if (dashes == null || dashes.Count == 0)
            return systemDashes[0];

        DoubleCollection best = null;
        var bestDistance = double.MaxValue;
        foreach (var candidate in systemDashes.Where(d => d.Count == dashes.Count))
        {
            var distance = candidate.Zip(dashes, (a, b) => (a - b) * (a - b)).Sum();
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = candidate;
            }
        }

        return best ?? systemDashes[0];
    }
}
