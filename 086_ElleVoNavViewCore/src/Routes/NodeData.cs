/*
 * Pairs a Node with its projected grid position and caches that position as a Point. The position
 * comes from a CRS conversion, a caller-supplied delegate or a given coordinate. The private
 * constructor forces all creation through Create, which the extension methods wrap.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using System;
using System.Windows;

namespace ElleVo.NavViewCore.Routes
{
    internal static class NodeDataExtensions
    {
        public static NodeData ToNodeData(this Node node, IProjectedCrs crs)
        {
            return NodeData.Create(node, crs.GeoToGrid(node.Geographic2D));
        }
        public static NodeData ToNodeData(this Node node, Func<Geographic2D, Projected2D> conversion)
        {
            return NodeData.Create(node, conversion.Invoke(node.Geographic2D));
        }
        public static NodeData ToNodeData(this Node node, Projected2D projected2D)
        {
            return NodeData.Create(node, projected2D);
        }
    }
    internal class NodeData
    {
        public static NodeData Create(Node node, IProjectedCrs crs)
        {
            return Create(node, crs.GeoToGrid(node.Geographic2D));
        }
        public static NodeData Create(Node node, Projected2D projected2D)
        {
            return new NodeData(node, projected2D);
        }
        private NodeData(Node node, Projected2D projected2D)
        {
            Node = node;
            Projected2D = projected2D;
            // The cached Point is expressed in the unit of the projected northing.
            Point = Projected2D.ToPoint(projected2D.Northing.Units);
        }
        public Node Node { get; }
        public Projected2D Projected2D { get; }
        public Point Point { get; }
    }
}
