/*
 * Reports whether a route implements IWithOverage and holds at least one overage; a null list or
 * any other route gives false.
 */
using System.Linq;

namespace ElleVo.NavViewCore.Routes;

public static class OverageExtensions
{
    public static bool HasOverages(this Route route)
    {
        if (route is IWithOverage withOverage)
        {
            return withOverage.Overages is not null && withOverage.Overages.Any();
        }

        return false;
    }
}
