/*
 * Holds two small lookup helpers: a brush colour for a jumper test state and a catalogue of
 * confidence levels. ConfidenceLevels pairs each ConfidenceLevelOptions value with a K factor and
 * a percentage in two places. One is Create, which builds a new ConfidenceLevel on each call. The
 * other is three fixed arrays grouped as 1D, 2D and 3D, which feed option lists pairing each level
 * with its description.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common
{
    #region Truebeam

    public static class JumperTest
    {
        /// <summary>
        /// Flags are tested in priority order: a state with Complete is green even if
        /// ExternalComplete is also set, ExternalComplete alone is yellow, and any other state is
        /// red.
        /// </summary>
        public static SolidColorBrush GetBrush(JumperTests testState)
        {
            if (testState.HasFlag(JumperTests.Complete)) return Brushes.LawnGreen;
            if (testState.HasFlag(JumperTests.ExternalComplete)) return Brushes.Yellow;
            return Brushes.Red;
        }
    }

    #endregion

    #region Confidence Level

    public static class ConfidenceLevels
    {
        /// <summary>
        /// These are static readonly rather than const, and the arrays below read them in their
        /// initializers. Static initializers run in textual order, so moving the arrays above these
        /// fields would capture zeros.
        /// </summary>
        public static readonly double K_1D_68 = 1.0;
        public static readonly double K_1D_90 = 1.645;
        public static readonly double K_1D_95 = 1.96;
        public static readonly double K_1D_99 = 2.576;
        public static readonly double K_2D_39 = 1.0;
        public static readonly double K_2D_50 = 1.177;
        public static readonly double K_2D_63 = 1.414;
        public static readonly double K_2D_86 = 2.0;
        public static readonly double K_2D_90 = 2.146;
        public static readonly double K_2D_95 = 2.4477;
        public static readonly double K_2D_98 = 3.0;
        public static readonly double K_2D_99 = 3.035;
        public static readonly double K_3D_20 = 1.0;
        public static readonly double K_3D_50 = 1.54;
        public static readonly double K_3D_90 = 2.5;
        public static readonly double K_3D_95 = 2.796;
        public static readonly double K_3D_99 = 3.37;

        /// <summary>
        /// With no element, the supplied option is used directly; otherwise the "Confidence"
        /// attribute is read, with clp passed as the fallback value.
        /// </summary>
        public static ConfidenceLevel Create(XElement element, ConfidenceLevelOptions clp) =>
            element == null
                ? Create(clp)
                : Create(element.GetAttributeValue("Confidence", clp));

        /// <summary>
        /// Each call builds a new instance, so the result is never the same object as an entry in
        /// the arrays below; an unlisted enum value returns null.
        /// </summary>
        public static ConfidenceLevel Create(ConfidenceLevelOptions confidence)
        {
            switch (confidence)
            {
                // For example, OneD68 yields K 1.0 with percentage 68.27. The same K and
                // percentage pairs are repeated in the arrays below, so any change must be made in
                // both places.
                case ConfidenceLevelOptions.OneD68:
                    return new ConfidenceLevel(confidence, K_1D_68, 68.27);
                case ConfidenceLevelOptions.OneD90:
                    return new ConfidenceLevel(confidence, K_1D_90, 90);
                case ConfidenceLevelOptions.OneD95:
                    return new ConfidenceLevel(confidence, K_1D_95, 95);
                case ConfidenceLevelOptions.OneD99:
                    return new ConfidenceLevel(confidence, K_1D_99, 99);
                case ConfidenceLevelOptions.TwoD39:
                    return new ConfidenceLevel(confidence, K_2D_39, 39.34);
                case ConfidenceLevelOptions.TwoD50:
                    return new ConfidenceLevel(confidence, K_2D_50, 50.0);
                case ConfidenceLevelOptions.TwoD63:
                    return new ConfidenceLevel(confidence, K_2D_63, 63.2);
                case ConfidenceLevelOptions.TwoD86:
                    return new ConfidenceLevel(confidence, K_2D_86, 86.46);
                case ConfidenceLevelOptions.TwoD90:
                    return new ConfidenceLevel(confidence, K_2D_90, 90);
                case ConfidenceLevelOptions.TwoD95:
                    return new ConfidenceLevel(confidence, K_2D_95, 95);
                case ConfidenceLevelOptions.TwoD98:
                    return new ConfidenceLevel(confidence, K_2D_98, 98.89);
                case ConfidenceLevelOptions.TwoD99:
                    return new ConfidenceLevel(confidence, K_2D_99, 99);
                case ConfidenceLevelOptions.ThreeD20:
                    return new ConfidenceLevel(confidence, K_3D_20, 19.9);
                case ConfidenceLevelOptions.ThreeD50:
                    return new ConfidenceLevel(confidence, K_3D_50, 50);
                case ConfidenceLevelOptions.ThreeD90:
                    return new ConfidenceLevel(confidence, K_3D_90, 90.0);
                case ConfidenceLevelOptions.ThreeD95:
                    return new ConfidenceLevel(confidence, K_3D_95, 95.0);
                case ConfidenceLevelOptions.ThreeD99:
                    return new ConfidenceLevel(confidence, K_3D_99, 99);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Public and mutable: replacing this array also changes what OneDConfidenceLevelOptions
        /// yields, but Create is unaffected.
        /// </summary>
        public static ConfidenceLevel[] OneDConfidenceLevels = new[]
        {
            new ConfidenceLevel(ConfidenceLevelOptions.OneD68, K_1D_68, 68.27),
            new ConfidenceLevel(ConfidenceLevelOptions.OneD90, K_1D_90, 90),
            new ConfidenceLevel(ConfidenceLevelOptions.OneD95, K_1D_95, 95),
            new ConfidenceLevel(ConfidenceLevelOptions.OneD99, K_1D_99, 99)
        };

        public static ConfidenceLevel[] TwoDConfidenceLevels = new[]
        {
            new ConfidenceLevel(ConfidenceLevelOptions.TwoD39, K_2D_39, 39.34),
            new ConfidenceLevel(ConfidenceLevelOptions.TwoD50, K_2D_50, 50.0),
            new ConfidenceLevel(ConfidenceLevelOptions.TwoD63, K_2D_63, 63.2),
            new ConfidenceLevel(ConfidenceLevelOptions.TwoD86, K_2D_86, 86.46),
            new ConfidenceLevel(ConfidenceLevelOptions.TwoD90, K_2D_90, 90),
            new ConfidenceLevel(ConfidenceLevelOptions.TwoD95, K_2D_95, 95),
            new ConfidenceLevel(ConfidenceLevelOptions.TwoD98, K_2D_98, 98.89),
            new ConfidenceLevel(ConfidenceLevelOptions.TwoD99, K_2D_99, 99)
        };

        public static ConfidenceLevel[] ThreeDConfidenceLevels = new[]
        {
            new ConfidenceLevel(ConfidenceLevelOptions.ThreeD20, K_3D_20, 19.9),
            new ConfidenceLevel(ConfidenceLevelOptions.ThreeD50, K_3D_50, 50),
            new ConfidenceLevel(ConfidenceLevelOptions.ThreeD90, K_3D_90, 90.0),
            new ConfidenceLevel(ConfidenceLevelOptions.ThreeD95, K_3D_95, 95.0),
            new ConfidenceLevel(ConfidenceLevelOptions.ThreeD99, K_3D_99, 99)
        };

        /// <summary>
        /// Iterated lazily: each enumeration reads the current array and makes new tuples pairing
        /// each level with its Description.
        /// </summary>
        public static IEnumerable<System.Tuple<ConfidenceLevel, string>> OneDConfidenceLevelOptions
        {
            get
            {
                foreach (var item in OneDConfidenceLevels)
                {
                    yield return new System.Tuple<ConfidenceLevel, string>(item, item.Description);
                }
            }
        }

        public static IEnumerable<System.Tuple<ConfidenceLevel, string>> TwoDConfidenceLevelOptions
        {
            get
            {
                foreach (var item in TwoDConfidenceLevels)
                {
                    yield return new System.Tuple<ConfidenceLevel, string>(item, item.Description);
                }
            }
        }

        public static IEnumerable<System.Tuple<ConfidenceLevel, string>> ThreeDConfidenceLevelOptions
        {
            get
            {
                foreach (var item in ThreeDConfidenceLevels)
                {
                    yield return new System.Tuple<ConfidenceLevel, string>(item, item.Description);
                }
            }
        }
    }

    #endregion
}
