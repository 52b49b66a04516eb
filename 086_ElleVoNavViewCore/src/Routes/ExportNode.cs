using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// A point handed to a route formatter or exporter: name, position and turn radius. Built from a
    /// route node or directly from a position (flattened curves have no name and no radius).
    /// </summary>
    public class ExportNode
    {
        public ExportNode()
        {
            Name = string.Empty;
            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            Radius = Length.Invalid;
            Station = Length.Invalid;
        }

        public static ExportNode Create(Node node)
        {
            return new ExportNode
            {
                Name = node.Name,
                Geographic2D = node.Geographic2D,
                Elevation = node.Elevation,
                Radius = node.Radius,
            };
        }

        public string Name { get; set; }
        public Geographic2D Geographic2D { get; set; }
        public Length Elevation { get; set; }
        public Length Radius { get; set; }

        /// <summary>
        /// The node's station along the route it was exported against; Invalid when not measured.
        /// </summary>
        public Length Station { get; set; }

        /// <summary>
        /// As on Node, a zero or negative radius counts as no radius.
        /// </summary>
        public bool HasRadius => Radius.IsValid && Radius > Length.Empty;
    }
}
