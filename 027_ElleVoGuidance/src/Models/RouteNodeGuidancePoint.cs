/*
 * Guidance point mirroring a route node's location, elevation and name.
 */
using ElleVo.NavViewCore.Routes;
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;

namespace ElleVo.Guidance.Models
{
    public class RouteNodeGuidancePoint : GuidancePoint
    {
        public RouteNodeGuidancePoint(Node node) : base(node)
        {
            UpdateNode(node);
        }

        public void UpdateNode(Node node)
        {
            // Throws ArgumentException for a null node or one whose Id differs, so a point never
            // copies another node's data.
            if (node == null || node.Id != Id)
            {
                throw new ArgumentException();
            }

            Geographic2D = (LazyGeographic2D)new Geographic2D(node.Geographic2D);
            Elevation = node.Elevation;
            Name = node.Name;
        }
    }
}
