/*
 * Builds chart-ready histograms from numeric samples. Histogram bins plain or angular values into
 * equal-width Bucket objects and derives count, mean, variance and extent. RangeHistogram bins
 * samples tagged with a usage flag and a direction category into RangeBucket counters, and can
 * widen its range to gate limits. Both do all their work once in the constructor, so buckets and
 * statistics stay fixed afterwards and only a few display properties change. NormalDensityFunction
 * supplies the Gaussian values both use for their fitted curves.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Media;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Common
{
    public static class MathUtils
    {
        /// <summary>
        /// Gaussian probability density at x, exp(-(x - mean)² / (2σ²)) / (σ√(2π)); at x = mean
        /// with stdDev 1 it returns about 0.3989.
        /// </summary>
        public static double NormalDensityFunction(double x, double mean, double stdDev)
        {
            double delta = x - mean;
            delta *= delta;
            delta = -(delta / (2 * stdDev * stdDev));
            return 1.0 / (Math.Sqrt(2 * Math.PI) * stdDev) * Math.Exp(delta);
        }

        /// <summary>
        /// Selects linear binning or degree-based binning, in which values on both sides of 0/360
        /// may be joined across the wrap.
        /// </summary>
        public enum HistogramDataType
        {
            Standard,
            Angular,
        };

        public class BucketList : List<Bucket>
        {
            public BucketList()
                : base() { }
        }

        /// <summary>
        /// One bin from LowerBound to UpperBound with a settable tally; Label is fixed at
        /// construction from the midpoint and does not follow later changes.
        /// </summary>
        public class Bucket
        {
            public Bucket(double lowerBound, double upperBound, HistogramDataType dataType = HistogramDataType.Standard)
            {
                LowerBound = lowerBound;
                UpperBound = upperBound;
                if (dataType == HistogramDataType.Standard)
                {
                    Label = MidPoint;
                }
                else
                {
                    // After unwrapping, an angular midpoint can lie past 360, so the label is
                    // folded back once: a midpoint of 365 is labelled 5.
                    Label = MidPoint >= 360 ? MidPoint - 360 : MidPoint;
                }
            }
             
            public double LowerBound { get; private set; }
            public double UpperBound { get; private set; }
            public double MidPoint { get { return LowerBound + (UpperBound - LowerBound) / 2; } }
            public double Label { get; set; }
            public double Width { get { return UpperBound - LowerBound; } }

            public virtual int Count { get; set; }
        }

        public enum RangeCategory
        {
            Forward,
            Reverse,
            NotUsed
        }

        /// <summary>
        /// Splits its tally by RangeCategory; RangeHistogram fills these three counters and leaves
        /// the inherited Count at 0.
        /// </summary>
        public class RangeBucket : Bucket
        {
            public RangeBucket(double lowerBound, double upperBound, HistogramDataType dataType = HistogramDataType.Standard) : base(lowerBound, upperBound, dataType)
            {

            }

            public int ForwardCount { get; set;}

            public int ReverseCount { get; set; }

            public int NotUsedCount { get; set; }

        }

        /// <summary>
        /// Equal-width histogram over a sequence of doubles, with summary statistics and
        /// change-notifying display settings for binding.
        /// </summary>
        public class Histogram : BindableObject
        {
            #region Fields - Private

            List<Bucket> buckets;
            private HistogramDataType histogramDataType;
            private string chartTitle;
            private SolidColorBrush normalBrush;
            private SolidColorBrush foregroundBrush;
            private double fontSize;
            private double stdDev;
            #endregion

            #region Constructor
            /// <summary>
            /// Enumerates source several times, so it must yield the same values on each pass;
            /// entries the IsInValid extension flags are skipped in every pass. Throws
            /// ArgumentException when numBuckets is below 1.
            /// </summary>
            public Histogram(IEnumerable<double> source, int numBuckets, HistogramDataType histogramType = HistogramDataType.Standard)
            {
                this.ForegroundBrush = Brushes.LightGray;
                this.FontSize = 16;
                if (numBuckets < 1)
                {
                    throw new ArgumentException("There must be at least one bin", "numBuckets");
                }
                this.NormalBrush = Brushes.Black;
                this.histogramDataType = histogramType;
                buckets = new List<Bucket>(numBuckets);
                if (histogramType == HistogramDataType.Standard)
                {
                    // The sentinels are replaced by the first valid value; with no valid values
                    // they stay, and Mean becomes 0/0, which is NaN.
                    double min = double.MaxValue;
                    double max = double.MinValue;
                    double sum = 0;
                    int count = 0;
                    foreach (double item in source)
                    {
                        if (!item.IsInValid())
                        {
                            min = Math.Min(min, item);
                            max = Math.Max(max, item);
                            count++;
                            sum += item;
                        }
                    }
                    this.Count = count;
                    this.Min = min;
                    this.Max = max;
                    this.Mean = sum / count;
                    double temp = 0;
                    foreach (double item in source)
                    {
                        if (!item.IsInValid())
                        {
                            temp += ((item - Mean) * (item - Mean));
                        }
                    }
                    // Sample variance with divisor count - 1; a single valid value gives 0/0, so
                    // Variance and StdDev are NaN.
                    this.Variance = temp / (count - 1);
                    this.StdDev = Math.Sqrt(Variance);

                    double dMargins;
                    // Pads half a bucket's share of the data span on each side so the extremes
                    // fall inside the outer buckets. Values 0 to 10 with 10 buckets give a margin
                    // of 0.5, a range of -0.5 to 10.5 and a width of 1.1. When every value is
                    // equal the margin is 1/numBuckets instead: all 5 with 4 buckets gives 4.75 to
                    // 5.25 and each value lands in bucket 2.
                    if (max == min)
                    {
                        dMargins = 1.0 / numBuckets;
                    }
                    else
                    {
                        dMargins = (max - min) / (2.0 * numBuckets);
                    }

                    double histMin = min - dMargins;
                    double histMax = max + dMargins;

                    this.HistogramMin = histMin;
                    this.HistogramMax = histMax;

                    double dWidth = (histMax - histMin) / numBuckets;

                    // Every edge is computed as histMin + i·dWidth, so a bucket's upper bound is
                    // bitwise equal to the next bucket's lower bound.
                    this.AddBucket(new Bucket(histMin, histMin + dWidth, HistogramDataType.Standard));
                    for (int i = 1; i < numBuckets; i++)
                    {
                        this.AddBucket(new Bucket(histMin + i * dWidth, histMin + (i + 1) * dWidth, HistogramDataType.Standard));
                    }
                    foreach (double item in source)
                    {
                        if (!item.IsInValid())
                        {
                            // Truncation picks the bucket, and the margins keep the largest value
                            // below numBuckets: 10 in the 0..10 example gives 10.5 / 1.1 ≈ 9.5,
                            // bucket 9.
                            int index = (int)((item - histMin) / dWidth);
                            buckets[index].Count++;
                        }
                    }
                }
                else
                {
                    // Angular values are degrees. If some are at or above 270 and others at or
                    // below 90, the set is treated as straddling 0, and every value up to 90
                    // counts as value + 360 for the mean, extent and binning.
                    int numUpper = 0;
                    int numLower = 0;
                    double sum = 0;
                    int count = 0;
                    foreach (double item in source)
                    {
                        if (!item.IsInValid())
                        {
                            count++;
                            sum += item;
                            numUpper += item >= 270 ? 1 : 0;
                            numLower += item <= 90 ? 1 : 0;

                        }
                    }
                    if (numLower > 0 && numUpper > 0)
                    {
                        // Adding 360 once per low value equals summing the unwrapped values: 350
                        // and 10 give (360 + 360) / 2 = 360, not 180.
                        Mean = (sum + numLower * 360.0) / count;
                    }
                    else
                    {
                        Mean = sum / count;
                    }
                    double min = double.MaxValue;
                    double max = double.MinValue;
                    double temp = 0;
                    // The mean is folded back below 360 for measuring spread, so 360 becomes 0.
                    double adjustedMean = Mean >= 360 ? Mean - 360 : Mean;
                    foreach (double item in source)
                    {
                        if (!item.IsInValid())
                        {
                            // Extent is kept in unwrapped space, so Max can exceed 360; in the
                            // 350/10 example Min is 350 and Max is 370.
                            min = Math.Min(min, numLower > 0 && numUpper > 0 && item <= 90 ? item + 360 : item);
                            max = Math.Max(max, numLower > 0 && numUpper > 0 && item <= 90 ? item + 360 : item);
                            // Each deviation is wrapped into -180..180 so distance is measured the
                            // short way round: 350 against a mean of 0 gives 350, wrapped to -10,
                            // so the 350/10 pair has variance (100 + 100) / 1 = 200.
                            double itemAdjusted = item - adjustedMean;
                            if (itemAdjusted > 180)
                            {
                                itemAdjusted -= 360;
                            }
                            else if (itemAdjusted < -180)
                            {
                                itemAdjusted += 360;
                            }
                            temp += ((itemAdjusted) * (itemAdjusted));
                        }
                    }
                    this.Variance = temp / (count - 1);
                    this.StdDev = Math.Sqrt(Variance);
                    this.Count = count;
                    this.Min = min;
                    this.Max = max;

                    double dMargins;
                    if (max == min)
                    {
                        dMargins = 1.0 / numBuckets;
                    }
                    else
                    {
                        dMargins = (max - min) / (2.0 * numBuckets);
                    }

                    double histMin = min - dMargins;
                    double histMax = max + dMargins;

                    this.HistogramMin = histMin;
                    this.HistogramMax = histMax;

                    double dWidth = (histMax - histMin) / numBuckets;

                    // Angular buckets pass the type so their labels fold midpoints past 360 back
                    // into range.
                    this.AddBucket(new Bucket(histMin, histMin + dWidth, histogramType));
                    for (int i = 1; i < numBuckets; i++)
                    {
                        this.AddBucket(new Bucket(histMin + i * dWidth, histMin + (i + 1) * dWidth, histogramType));
                    }
                    foreach (double item in source)
                    {
                        if (!item.IsInValid())
                        {
                            // Uses the same unwrapping as the extent so each value maps between
                            // histMin and histMax.
                            double riteme = numLower > 0 && numUpper > 0 && item <= 90 ? item + 360 : item;
                            int index = (int)((riteme - histMin) / dWidth);
                            buckets[index].Count++;
                        }
                    }
                }
            }
            #endregion

            #region Properties
            public string ChartTitle
            {
                get { return this.chartTitle; }
                set { this.chartTitle = value; NotifyOfPropertyChange("ChartTitle"); }
            }

            public SolidColorBrush NormalBrush 
            {
                get
                {
                    return this.normalBrush;
                }
                set
                {
                    this.normalBrush = value; 
                    NotifyOfPropertyChange("NormalBrush"); 
                }
            }

            public SolidColorBrush ForegroundBrush 
            {
                get
                {
                    return this.foregroundBrush;
                }
                set
                { 
                    this.foregroundBrush = value;
                    NotifyOfPropertyChange("ForegroundBrush");
                }
            }
            public double FontSize 
            {
                get => this.fontSize;
                set { this.fontSize = value; NotifyOfPropertyChange("FontSize"); }
            }
            public int Count { get; private set; }
            public double Min { get; private set; }
            public double Max { get; private set; }
            public double Mean { get; private set; }
            public double Variance { get; private set; }
            public double StdDev { get { return stdDev; } set { stdDev = value; } }
            public double HistogramMin { get; private set; }
            public double HistogramMax { get; private set; }

            /// <summary>
            /// Ends of the one-standard-deviation band around Mean, in the same unwrapped space as
            /// Mean for angular data.
            /// </summary>
            public double MeanMinusStdDev { get => Mean - StdDev; }

            public double MeanPlusStdDev { get => Mean + StdDev; }


            public IList<Bucket> Buckets { get { return this.buckets; } }

            /// <summary>
            /// Angular means computed in unwrapped space are folded back below 360 for display, so
            /// 370 shows as 10.
            /// </summary>
            public double MeanDisplay
            {
                get
                {
                    if (this.histogramDataType == HistogramDataType.Standard)
                        return Mean;
                    else
                    {
                        return Mean >= 360 ? Mean - 360.0 : Mean;
                    }
                }
            }
            #endregion

            #region Methods

            private void AddBucket(Bucket item)
            {
                buckets.Add(item);
            }

            /// <summary>
            /// Samples count × density at each bucket's lower edge and midpoint plus the last upper
            /// edge, then divides each Y by the sum of all Y. The Y values therefore add up to 1,
            /// and the Count factor cancels out. The curve is rebuilt on each read.
            /// </summary>
            public IList<Point> NormalDistributionCurve
            {
                get
                {
                    List<Point> points = new List<Point>();
                    foreach (Bucket item in buckets)
                    {
                        points.Add(new Point(item.LowerBound, Count * NormalDensityFunction(item.LowerBound, this.Mean, this.StdDev)));
                        points.Add(new Point(item.MidPoint, Count * NormalDensityFunction(item.MidPoint, this.Mean, this.StdDev)));
                    }
                    // The constructor always creates at least one bucket, so this index is valid.
                    double lastPoint = buckets[buckets.Count - 1].UpperBound;
                    double y = NormalDensityFunction(lastPoint, this.Mean, this.StdDev);
                    points.Add(new Point(lastPoint, Count * y));

                    var resultPoints = new List<Point>();
                    double sum = points.Select(s => s.Y).Sum();
                    foreach (Point p in points)
                    {
                        resultPoints.Add(new Point(p.X, p.Y / sum));
                    }
                    return resultPoints;
                }
            }
            #endregion
        }

        /// <summary>
        /// One sample for RangeHistogram; Used decides whether it feeds the statistics and category
        /// tallies or only NotUsedCount.
        /// </summary>
        public class ValueWithCategory
        {
            public double Value { get; set; }
            public RangeCategory Category { get; set; }

            public bool Used { get; set; }
        }

        /// <summary>
        /// Histogram of categorised samples whose statistics come only from used values, while the
        /// plotted range may also cover unused values and gate limits.
        /// </summary>
        public class RangeHistogram : BindableObject
        {
            #region Fields - Private

            List<RangeBucket> rangeBuckets;
            private double stdDev;
            double maxGate;
            double minGate;
            private IList<Point> normalDistributionCurve;
            private IList<Point> designNormalDistributionCurve;
            #endregion

            #region Constructor
            /// <summary>
            /// Builds buckets only for Standard data; for Angular it stores its inputs, leaves the
            /// statistics at their defaults and RangeBuckets empty. The showAll argument affects
            /// only the extent and is not stored in ShowAll.
            /// </summary>
            public RangeHistogram(List<ValueWithCategory> source, int numBuckets, double maxGate, double minGate, bool useGates, double calculatedValue,  string title, bool showAll = true, HistogramDataType histogramType = HistogramDataType.Standard)
            {
                this.MaxGate = maxGate;
                this.MinGate = minGate;
                this.HistogramDataType = histogramType;
                this.NumBuckets = numBuckets;
                this.Source = source;
                this.CalculatedValue = calculatedValue;
                this.ChartTitle = title;
                rangeBuckets = new List<RangeBucket>(numBuckets);
                if (histogramType == HistogramDataType.Standard)
                {
                    var treemed = source.Select(s => s.Value).ToList();
                    var used = source.Where(s => s.Used).ToList();

                    // Mean, Count and Variance come only from Used samples. Min and Max span all
                    // samples when showAll is set, and only used ones otherwise. With useGates, a
                    // gate outside that span widens it: used values 2..8 with MinGate 0 give Min
                    // 0.
                    if (used.Any() && treemed.Any())
                    {
                        Mean = used.Select(s => s.Value).Average();
                        Count = used.Count();
                        Min = showAll ? treemed.Min() : used.Select(s => s.Value).Min();
                        if(MinGate < Min && useGates)
                        {
                            Min = MinGate;
                        }
                        Max = showAll ? treemed.Max() : used.Select(s => s.Value).Max();
                        if (MaxGate > Max && useGates)
                        {
                            Max = MaxGate;
                        }
                        this.Variance = used.Select(s => s.Value).Variance();
                        this.StdDev = Math.Sqrt(Variance);
                    }
                    else
                    {
                        // With no used samples, Mean, Count, Variance and StdDev keep their
                        // default 0 and only the extent is set; with no samples at all, Min and
                        // Max stay 0.
                        if (treemed.Any())
                        {
                            Min = treemed.Min();
                            if (MinGate < Min && useGates)
                            {
                                Min = MinGate;
                            }
                            Max = treemed.Max();
                            if (MaxGate > Max && useGates)
                            {
                                Max = MaxGate;
                            }
                        }
                    }
                    // Pads one bucket's share of the span on each side, then divides the padded
                    // range into numBuckets, and numTotal is that final width. Min 0, Max 10 and
                    // 10 buckets give dWidth 1, a range of -1 to 11 and a bucket width of 1.2.
                    double dWidth;
                    if (Max == Min)
                    {
                        dWidth = 1.0 / numBuckets;
                    }
                    else
                    {
                        dWidth = (Max - Min) / numBuckets;
                    }

                    double histMin = Min - dWidth;
                    double histMax = Max + dWidth;

                    this.HistogramMin = histMin;
                    this.HistogramMax = histMax;

                    double numTotal = (histMax - histMin) / numBuckets;

                    AddRangeBucket(new RangeBucket(histMin, histMin + numTotal, HistogramDataType.Standard));
                    for (int i = 1; i < numBuckets; ++i)
                    {
                        AddRangeBucket(new RangeBucket(histMin + i * numTotal, histMin + (i + 1) * numTotal, HistogramDataType.Standard));
                    }
                    foreach (ValueWithCategory item in source)
                    {
                        // An unused sample beyond the used span can map outside the buckets when
                        // showAll is off, and the range checks drop it. Because the cast truncates
                        // toward zero, a value less than one bucket width below histMin still maps
                        // to index 0.
                        int index = (int)((item.Value - histMin) / numTotal);
                        if (item.Used)
                        {
                            if (index >= 0 && index < rangeBuckets.Count)
                            {
                                // Used samples whose category is NotUsed are counted in no bucket.
                                switch (item.Category)
                                {
                                    case RangeCategory.Forward:
                                        { rangeBuckets[index].ForwardCount++; } break;
                                    case RangeCategory.Reverse:
                                        { rangeBuckets[index].ReverseCount++; } break;
                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            if (index >= 0 && index < rangeBuckets.Count)
                            {
                                rangeBuckets[index].NotUsedCount++;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Matches both edges by exact floating-point equality and appends a new bucket when
            /// none matches.
            /// </summary>
            private RangeBucket GetOrAddBucket(double start, double width)
            {
                RangeBucket item = rangeBuckets.FirstOrDefault(s => s.LowerBound == start && s.UpperBound == start + width);
                if (item == null)
                {
                    item = new RangeBucket(start, start + width, HistogramDataType.Standard);
                    AddRangeBucket(item);
                }
                return item;
            }

            /// <summary>
            /// Start of the bucket holding value when buckets of this width are centred on mean:
            /// mean 10, width 2 and value 12.5 give offset 9, index 1 and start 11, the bucket 11
            /// to 13.
            /// </summary>
            private double GetBucketStart(double value, double mean, double width)
            {
                var offset = mean - width / 2.0;
                var bucketIndex = (int)Math.Floor((value - mean) / width);
                return offset + width * bucketIndex;
            }

            #endregion

            #region Properties
            public HistogramDataType HistogramDataType { get; private set; }
            public List<ValueWithCategory> Source { get; private set; }
            public int NumBuckets { get; private set; }
            public bool ShowAll { get; private set; }
            public int Count { get; private set; }
            public double Min { get; private set; }
            public double Max { get; private set; }
            public double Mean { get; private set; }
            public double Variance { get; private set; }
            public double StdDev {get { return stdDev; }  set { stdDev = value; }}
            public string StdDevString => StdDev.ToString(Length.DisplayDistanceValueFormat);
            public double HistogramMin { get; private set; }
            public double HistogramMax { get; private set; }

            /// <summary>
            /// Only the gates raise change notification; the other properties are set in the
            /// constructor or assigned without notice.
            /// </summary>
            public double MaxGate { get { return maxGate; } 
                set { maxGate = value; RaisePropertyChanged("MaxGate"); } }

            public double MinGate { get { return minGate; } 
                set { minGate = value; RaisePropertyChanged("MinGate"); } }

            /// <summary>
            /// Standard deviation as a fraction of the histogram's full span; 0 when the span is
            /// not positive.
            /// </summary>
            public double ScaledStd { get
                {
                    double width = HistogramMax - HistogramMin;
                    if (width > 0)
                    {
                        return StdDev / width;
                    }
                    return 0;
                }
            }

            public double MeanMinusStdDev => Mean - StdDev; 
            public double MeanPlusStdDev => Mean + StdDev;  
            public double CalculatedValue { get; set; }

            public IList<RangeBucket> RangeBuckets { get { return this.rangeBuckets; } }

            public double MeanDisplay
            {
                get
                {
                    if (this.HistogramDataType == HistogramDataType.Standard)
                        return Mean;
                    else
                    {
                        return Mean >= 360 ? Mean - 360.0 : Mean;
                    }
                }
            }

            /// <summary>
            /// Angular means use the angle display format, all others the distance format.
            /// </summary>
            public string MeanDisplayString => this.HistogramDataType == HistogramDataType.Standard ? MeanDisplay.ToString(Length.DisplayDistanceValueFormat) : MeanDisplay.ToString(Angle.DefaultDisplayFormat);

            /// <summary>
            /// Axis label carrying the symbol of the current distance unit.
            /// </summary>
            public string RangeTitle => $"Range ({LengthUnits.GetUnit(Length.DistanceUnitOfMeasureCode).Symbol})";
            public string ChartTitle { get; set; }
            #endregion

            #region Methods

            private void AddRangeBucket(RangeBucket item)
            {
                rangeBuckets.Add(item);
            }
    
            /// <summary>
            /// These curves are not computed here; callers assign them, for example from
            /// GetNormalDistributionCurve.
            /// </summary>
            public IList<Point> NormalDistributionCurve { get { return normalDistributionCurve; } set { normalDistributionCurve = value; }}
            public IList<Point> DesignNormalDistributionCurve { get { return designNormalDistributionCurve; } set { designNormalDistributionCurve = value; } }

            /// <summary>
            /// Samples count × density from mean - 4σ up to just below mean + 4σ in steps of σ/10,
            /// about 80 points, without normalising; a stdDev of 0.0001 or less yields an empty
            /// list.
            /// </summary>
            public static IList<Point> GetNormalDistributionCurve(List<RangeBucket> rangeBuckets, double mean, double stdDev, int count)
            {
                List<Point> points = new List<Point>();
                if (stdDev > 0.0001)
                {
                    for (double x = mean - stdDev*4; x < mean + stdDev*4; x += stdDev/10)
                    {
                        points.Add(new  Point(x, count * NormalDensityFunction(x, mean, stdDev)));
                    }
                }
                return points;
            }
            public event EventHandler<HistogramBoundsEventArgs> BoundsChanged;

            /// <summary>
            /// Passes max before min, matching the HistogramBoundsEventArgs constructor.
            /// </summary>
            public void NotifyBoundsChanged(double max, double min)
            {
                BoundsChanged?.Invoke(this, new HistogramBoundsEventArgs(max, min));
            }
           #endregion
        }
    }
}
