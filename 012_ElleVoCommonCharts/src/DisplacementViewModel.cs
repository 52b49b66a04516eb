/*
 * Works out the axis ranges, tick steps and labels for a chart of horizontal displacement against
 * depth. The depth axis climbs in DepthIncrement steps up to MaxDepthScale. The horizontal axis is
 * symmetric, running five XIncrement steps to each side of zero. Both steps come from Scale, which
 * rounds a range split into ticks up to a tidy step size.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Common.Charts
{
    public class DisplacementViewModel : ViewModelBase
    {
        public DisplacementViewModel(Length waterDepth, Length impactDx, Length impactDy, ObservableCollection<IHydrodynamicSolution> hydrodynamicSolutionList)
        {
            this.WaterDepth = waterDepth;
            this.ImpactDx = impactDx;
            this.ImpactDy = impactDy;
            this.HydrodynamicSolutionList = hydrodynamicSolutionList;
        }

        private Length ImpactDx { get; set; }

        private Length ImpactDy { get; set; }

        private Length WaterDepth { get; set; }

        public ObservableCollection<IHydrodynamicSolution> HydrodynamicSolutionList { get; set; }
                
        /// <summary>
        /// Splits the water depth over 10 ticks and never returns less than 1. For example, a depth
        /// of 100 gives a step of 20.
        /// </summary>
        public int DepthIncrement
        {
            get
            {
                double range = WaterDepth.ElevationValue;
                return Math.Max(1, (int)Math.Ceiling(Scale(range, 10)));
            }
        }

        /// <summary>
        /// Tries 0 to 9 steps and returns the first multiple of DepthIncrement that exceeds the
        /// depth, so the axis ends below the bottom. For depth 100 and step 20 this gives 120. If
        /// no multiple qualifies, it falls back to ten steps.
        /// </summary>
        public int MaxDepthScale
        {
            get
            {
                int max = 0;
                for (int i = 0; i < 10; i++)
                {
                    max = DepthIncrement * i;

                    if (max > WaterDepth.ElevationValue)
                    {
                        return max;
                    }
                }

                 return DepthIncrement * 10;
            }
        }

        public int XIncrement
        {
            get
            {
                // The list must hold at least one solution, because Max throws on an empty
                // sequence. X and Y share one step, so the axis fits the larger offset.
                double maxX = HydrodynamicSolutionList.Max(i => Math.Abs(i.CoordinateX.DistanceValue));
                double maxY = HydrodynamicSolutionList.Max(i => Math.Abs(i.CoordinateY.DistanceValue));
                double max = Math.Max(maxX, maxY);
                // A zero offset becomes 0.5, so Scale never takes the logarithm of zero. The
                // result is a step of 1.
                max = max == 0 ? 0.5 : max;
                // The axis is symmetric, so twice the largest offset is spread over 10 ticks. The
                // step is rounded up to a whole number, so a step below 1 becomes 1.
                return Math.Max(1, (int)Math.Ceiling(Scale(max * 2, 10)));
            }
        }
                
        public int MaxXScale
        {
            get
            {
                return XIncrement * 5;
            }
        }

        public int MinusMaxXScale
        {
            get
            {
                return XIncrement * (-5);
            }
        }

        public string YLabel
        {
            get
            {
                return string.Format("Depth ({0})", ElleVo.Common.Units.Length.ElevationUnit.Symbol);
            }
        }

        public string XLabel
        {
            get
            {
                return string.Format("Horizontal Displacement ({0})", ElleVo.Common.Units.Length.DistanceUnit.Symbol);
            }
        }

        /// <summary>
        /// Static, so every instance shares one element; only the read-only wrapper below is
        /// public.
        /// </summary>
        static internal System.Windows.FrameworkElement DisplacementChart { get; set; }

        static public System.Windows.FrameworkElement PublicDisplacementChart
        {
            get { return DisplacementChart; }
        }

        /// <summary>
        /// Divides the range into tickCount - 1 intervals and rounds the step up to one significant
        /// digit. For range 100 and 10 ticks, the exact step of 11.1 has magnitude 10 and becomes
        /// 20.
        /// </summary>
        private double Scale(double range, int tickCount)
        {
            double exactStep = range / (tickCount - 1);
            double magnitude = Math.Ceiling(Math.Log10(exactStep) - 1);
            double magnitudePow = Math.Pow(10.0, magnitude);
            return Math.Ceiling(exactStep / magnitudePow) * magnitudePow;
        }
    }
}
