using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElleVo.SurveyLines.ViewModels
{
    partial class ParallelLinesViewModel
    {
        /// <summary>
        /// Adds NumberToAdd lines beside the survey line, the first Spacing away and each next one
        /// Spacing further; a positive spacing lies to the right of the line. Each new line keeps
        /// the bends of the original and takes the names of its nodes.
        /// </summary>
        private void CreateParallelLines()
        {
            var segments = surveyLine.GetForwardSegments().OfType<LineSegment>().ToList();
            var nodes = surveyLine.Nodes;

            for (int i = 1; i <= NumberToAdd; i++)
            {
                Length offset = Spacing * i;

                var newNodes = CreateParallelPositions(segments, offset)
                    .Select(p => new Node { Name = nodes[p.Item2].Name, Geographic2D = p.Item1.ToGeographic2D() })
                    .ToList();

                // Named like the grid lines: prefix, signed offset, e.g. Line+30.00 and Line-30.00.
                var setName = new StringBuilder(Prefix);
                if (offset.Value >= 0.0)
                {
                    setName.Append("+");
                }
                setName.Append(offset.Projected2DValue.ToString("N"));

                var parallelLine = new SurveyLine
                {
                    Name = setName.ToString(),
                    Category = surveyLine.Category
                };
                parallelLine.SetNodes(newNodes);

                surveyLineService.Add(parallelLine);
            }

            TryClose();
        }

        /// <summary>
        /// Offsets each segment on its own by the distance and joins neighbouring offset segments
        /// where they cross, so node n of the line gives one position (two where the line turns
        /// right back on itself). Each position comes with the index of the node it stands for.
        /// </summary>
        internal static List<Tuple<Projected2D, int>> CreateParallelPositions(IList<LineSegment> segments, Length offset)
        {
            var positions = new List<Tuple<Projected2D, int>>();
            var offsetSegments = segments.Select(s => (LineSegment)s.CreateOffset(offset)).ToList();

            for (int idx = 0; idx < offsetSegments.Count; idx++)
            {
                if (idx == 0)
                {
                    AddPositions(positions, 0, AddNode.Seg1Start, offsetSegments[0], null, Projected2D.Invalid);
                }

                if (idx < offsetSegments.Count - 1)
                {
                    // Node idx + 1 joins this segment to the next one. Segments in line with each
                    // other have no single crossing but meet at the same point; a turn right back
                    // leaves two parallel ends to join.
                    var intersection = offsetSegments[idx].Intersect(offsetSegments[idx + 1]);
                    var addNode = AddNode.Intersection;
                    if (intersection.IntersectionType == IntersectionType.None)
                    {
                        addNode = offsetSegments[idx].End.HorizontalRangeFrom(offsetSegments[idx + 1].Start) < Length.FromMetres(0.001)
                            ? AddNode.Seg1End
                            : AddNode.Seg1End | AddNode.Seg2Start;
                    }
                    AddPositions(positions, idx + 1, addNode, offsetSegments[idx], offsetSegments[idx + 1], intersection.Projected2D);
                }
                else
                {
                    AddPositions(positions, idx + 1, AddNode.Seg2End, null, offsetSegments[idx], Projected2D.Invalid);
                }
            }

            return positions;
        }

        /// <summary>
        /// Adds the positions that the flags name: ends of the segment before (seg1) and after
        /// (seg2) the node, or the crossing of the two.
        /// </summary>
        private static void AddPositions(List<Tuple<Projected2D, int>> positions, int nodeIndex, AddNode addNode, LineSegment seg1, LineSegment seg2, Projected2D intersection)
        {
            if (addNode.HasFlag(AddNode.Seg1Start))
                positions.Add(Tuple.Create(seg1.Start, nodeIndex));
            if (addNode.HasFlag(AddNode.Seg1End))
                positions.Add(Tuple.Create(seg1.End, nodeIndex));
            if (addNode.HasFlag(AddNode.Intersection))
                positions.Add(Tuple.Create(intersection, nodeIndex));
            if (addNode.HasFlag(AddNode.Seg2Start))
                positions.Add(Tuple.Create(seg2.Start, nodeIndex));
            if (addNode.HasFlag(AddNode.Seg2End))
                positions.Add(Tuple.Create(seg2.End, nodeIndex));
        }
    }
}
