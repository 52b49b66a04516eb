/*
 * Holds the settings for copying a survey line: whether to insert extra nodes, the largest spacing
 * allowed between them, and whether that spacing follows a geodesic or a rhumb line. The spacing
 * is always kept between two fixed limits. A static list pairs each path type with a display
 * label.
 */
using ElleVo.SurveyLines.LocalizedResources;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Routes;
using ElleVo.Geodetics;
using System;
using System.Collections.Generic;
using ElleVo.Common.Events;

namespace ElleVo.SurveyLines
{
    public class CopyLineOptions
    {
        /// <summary>
        /// When false, the other settings are not used and the line is copied node for node.
        /// </summary>
        public bool InsertNodes { get; set; }

        public static readonly Length NodeSpacingMinLimit = Length.FromMetres(100.0);
        public static readonly Length NodeSpacingMaxLimit = Length.FromMetres(500000.0);

        /// <summary>
        /// Starts at 5000 m, which already lies within the limits.
        /// </summary>
        private Length maxNodeSpacing = Length.FromMetres(5000.0);
        public Length MaxNodeSpacing
        {
            get => maxNodeSpacing;
            set
            {
                // Values outside the range are clamped to the nearest limit, so setting 50 m
                // stores 100 m and setting 1,000,000 m stores 500,000 m.
                maxNodeSpacing = MathHelpers.Clamp(value, NodeSpacingMinLimit, NodeSpacingMaxLimit);
            }
        }

        public LinePath LinePath { get; set; }

        /// <summary>
        /// Each enumeration yields new tuples. The geodesic label comes from the enum member name,
        /// while the rhumb line label is written out with a space.
        /// </summary>
        public static IEnumerable<Tuple<LinePath, string>> LinePathOptions
        {
            get
            {
                yield return Tuple.Create(LinePath.Geodesic, nameof(LinePath.Geodesic));
                yield return Tuple.Create(LinePath.RhumbLine, "Rhumb Line");
            }
        }
    }
}
