/*
 * Produces export text in three parts: a header from route and nodes, a string per indexed node,
 * then a footer.
 */
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Routes
{
    public interface IRouteFormatter
    {
        string FormatHeader(IRoute route, IList<ExportNode> nodes);
        string FormatNode(ExportNode node, int index);
        string FormatFooter(IRoute route);
    }
}
