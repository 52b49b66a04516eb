/*
 * Holds two-dimensional fixes, each item giving an X and a Y through its selectors, split into
 * accepted and rejected lists guarded by one lock. Adding an item widens the running minimum and
 * maximum and adds it to the running count and sums. Rejecting or accepting moves an item between
 * the lists, adjusts the sums and, when a setter was given, writes the new rejected flag back onto
 * the item. Mean, median, variance, covariance and the accuracy figures derived from them cover
 * only the accepted items. RejectFurthest and AcceptClosest use the current mean to trim or
 * restore points one at a time.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.Common.Fixes
{
    public class XYFix<T>
    {
        private object syncLock;

        private List<T> acceptedItems;

        private List<T> rejectedItems;

        private Func<T, double> xSelector;

        private Func<T, double> ySelector;

        private Func<T, bool?> isRejectedSelector;

        /// <summary>
        /// Optional callback that mirrors the accepted or rejected state onto the item itself.
        /// Reject and RejectRange pass true and Accept passes false; AddRejectedRange does not call
        /// it.
        /// </summary>
        private Action<T, bool?> isRejectedSetter;

        private int count;

        private double sumX;

        private double sumY;

        public int? CrsCode { get; set; }

        public Func<T, double> XSelector => xSelector;

        public Func<T, double> YSelector => ySelector;

        public IList<T> AcceptedItems
        {
            get
            {
                lock (syncLock)
                {
                    return acceptedItems.ToList();
                }
            }
        }

        /// <summary>
        /// Builds points afresh from the selectors, so they reflect the items' current X and Y, not
        /// their values when added.
        /// </summary>
        public IList<Point> AcceptedValues
        {
            get
            {
                lock (syncLock)
                {
                    List<Point> values = new List<Point>(acceptedItems.Count);
                    foreach (T acceptedItem in acceptedItems)
                    {
                        values.Add(new Point(xSelector.Invoke(acceptedItem), ySelector.Invoke(acceptedItem)));
                    }

                    return values;
                }
            }
        }

        public int AcceptedCount => acceptedItems.Count;

        public IList<T> RejectedItems
        {
            get
            {
                lock (syncLock)
                {
                    return rejectedItems.ToList();
                }
            }
        }

        public IList<Point> RejectedValues
        {
            get
            {
                lock (syncLock)
                {
                    List<Point> values = new List<Point>(rejectedItems.Count);
                    foreach (T rejectedItem in rejectedItems)
                    {
                        values.Add(new Point(xSelector.Invoke(rejectedItem), ySelector.Invoke(rejectedItem)));
                    }

                    return values;
                }
            }
        }

        public int RejectedCount => rejectedItems.Count;

        /// <summary>
        /// When set, CalculateErrorEllipse() reads the deviations and covariance in this unit. When
        /// null it falls back to the projected 2D unit of Length.
        /// </summary>
        public LengthUnit? LengthUnit { get; set; }

        public double MinimumX { get; private set; }

        public double MaximumX { get; private set; }

        public double MinimumY { get; private set; }

        public double MaximumY { get; private set; }

        public event EventHandler<EventArgs> Changed;

        public XYFix(Func<T, double> xSelector, Func<T, double> ySelector, Func<T, bool?> isRejectedSelector = null, Action<T, bool?> isRejectedSetter = null)
        {
            syncLock = new object();
            acceptedItems = new List<T>();
            rejectedItems = new List<T>();
            this.xSelector = xSelector;
            this.ySelector = ySelector;
            this.isRejectedSelector = isRejectedSelector;
            this.isRejectedSetter = isRejectedSetter;
            // The minimum starts at the largest double and the maximum at the most negative one,
            // so the first item added replaces both. Until then the bounds stay inverted, with
            // minimum above maximum.
            MinimumX = double.MaxValue;
            MaximumX = double.MinValue;
            MinimumY = double.MaxValue;
            MaximumY = double.MinValue;
        }

        public void NotifyChanged()
        {
            EventHandler<EventArgs> changed = Changed;
            if (changed != null)
            {
                try
                {
                    changed(this, EventArgs.Empty);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs only with the lock held and touches the count and sums, not the bounds, which
        /// UpdateMinMax handles.
        /// </summary>
        private void AddToStatistics(T item)
        {
            count++;
            sumX += xSelector.Invoke(item);
            sumY += ySelector.Invoke(item);
        }

        private void RemoveFromStatistics(T item)
        {
            count--;
            sumX -= xSelector.Invoke(item);
            sumY -= ySelector.Invoke(item);
        }

        /// <summary>
        /// Each axis is compared separately, so the four bounds can come from different items.
        /// </summary>
        private void UpdateMinMax(T item)
        {
            double x = xSelector.Invoke(item);
            double y = ySelector.Invoke(item);
            if (x < MinimumX)
            {
                MinimumX = x;
            }

            if (x > MaximumX)
            {
                MaximumX = x;
            }

            if (y < MinimumY)
            {
                MinimumY = y;
            }

            if (y > MaximumY)
            {
                MaximumY = y;
            }
        }

        public void Add(T item)
        {
            lock (syncLock)
            {
                // The bounds and sums are updated under the same lock as the list, so Average and
                // the other locked readers never see the list and the sums disagree.
                acceptedItems.Add(item);
                UpdateMinMax(item);
                AddToStatistics(item);
            }

            NotifyChanged();
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (syncLock)
            {
                // The sequence is enumerated twice and must give the same items both times.
                acceptedItems.AddRange(items);
                foreach (T item in items)
                {
                    UpdateMinMax(item);
                    AddToStatistics(item);
                }
            }
        }

        public bool Reject(T item)
        {
            bool rejected = false;
            lock (syncLock)
            {
                if (acceptedItems.Remove(item))
                {
                    rejectedItems.Add(item);
                    RemoveFromStatistics(item);
                    // The setter runs inside the lock, so it should not wait on another thread
                    // that needs this fix.
                    if (isRejectedSetter != null)
                    {
                        isRejectedSetter(item, true);
                    }

                    rejected = true;
                }
            }

            if (rejected)
            {
                NotifyChanged();
            }

            return rejected;
        }

        public void RejectRange(IEnumerable<T> items)
        {
            // An empty sequence returns before locking. The sequence is then enumerated again, so
            // it must yield the same items on every pass.
            if (!items.Any())
            {
                return;
            }

            lock (syncLock)
            {
                foreach (T item in items)
                {
                    if (acceptedItems.Remove(item))
                    {
                        rejectedItems.Add(item);
                        RemoveFromStatistics(item);
                        if (isRejectedSetter != null)
                        {
                            isRejectedSetter(item, true);
                        }
                    }
                }
            }
        }

        public void AddRejectedRange(IEnumerable<T> items)
        {
            if (!items.Any())
            {
                return;
            }

            lock (syncLock)
            {
                // Items added this way skip both the statistics and the rejected-flag setter,
                // since they were never accepted.
                rejectedItems.AddRange(items);
            }

            NotifyChanged();
        }

        public bool Reject(Point item)
        {
            lock (syncLock)
            {
                // Matching uses exact floating equality on both coordinates and takes the first
                // accepted item that fits, so a point must come from the same selectors, for
                // example from AcceptedValues, to be found. The nested Reject takes the lock
                // again, which C#'s reentrant lock allows.
                T match = acceptedItems.FirstOrDefault((T i) => xSelector.Invoke(i) == item.X && ySelector.Invoke(i) == item.Y);
                if (match != null)
                {
                    return Reject(match);
                }
            }

            return false;
        }

        public bool RejectFurthest()
        {
            bool rejected = false;
            lock (syncLock)
            {
                // Squared distances from the current mean rank the items without any square root.
                // For (0,0), (1,0) and (5,0) the mean is (2,0), the squares are 4, 1 and 9, and
                // (5,0) is rejected. A tie keeps the first item found.
                Point mean = Average();
                double maxDistanceSquared = double.MinValue;
                T furthest = default(T);
                foreach (T acceptedItem in acceptedItems)
                {
                    double x = xSelector.Invoke(acceptedItem);
                    double y = ySelector.Invoke(acceptedItem);
                    double distanceSquared = (x - mean.X) * (x - mean.X) + (y - mean.Y) * (y - mean.Y);
                    if (distanceSquared > maxDistanceSquared)
                    {
                        maxDistanceSquared = distanceSquared;
                        furthest = acceptedItem;
                    }
                }

                // The sentinel stays at double.MinValue when the accepted list is empty, since any
                // real squared distance is at least 0.
                if (maxDistanceSquared != double.MinValue)
                {
                    Reject(furthest);
                    rejected = true;
                }
            }

            if (rejected)
            {
                NotifyChanged();
            }

            return rejected;
        }

        public bool Accept(T item)
        {
            lock (syncLock)
            {
                if (rejectedItems.Remove(item))
                {
                    acceptedItems.Add(item);
                    AddToStatistics(item);
                    if (isRejectedSetter != null)
                    {
                        isRejectedSetter(item, false);
                    }

                    NotifyChanged();
                    return true;
                }
            }

            return false;
        }

        public bool Accept(Point item)
        {
            lock (syncLock)
            {
                // Uses the same exact-coordinate matching as Reject(Point), but searches the
                // rejected list.
                T match = rejectedItems.FirstOrDefault((T i) => xSelector.Invoke(i) == item.X && ySelector.Invoke(i) == item.Y);
                if (match != null)
                {
                    return Accept(match);
                }
            }

            return false;
        }

        public bool AcceptClosest()
        {
            bool result = false;
            lock (syncLock)
            {
                // Restores the rejected item nearest the mean of the accepted ones. With no
                // accepted items the mean is NaN, every comparison is false, the sentinel stays
                // and nothing is accepted.
                Point mean = Average();
                double minDistanceSquared = double.MaxValue;
                T closest = default(T);
                foreach (T rejectedItem in rejectedItems)
                {
                    double x = xSelector.Invoke(rejectedItem);
                    double y = ySelector.Invoke(rejectedItem);
                    double distanceSquared = (x - mean.X) * (x - mean.X) + (y - mean.Y) * (y - mean.Y);
                    if (distanceSquared < minDistanceSquared)
                    {
                        minDistanceSquared = distanceSquared;
                        closest = rejectedItem;
                    }
                }

                if (minDistanceSquared != double.MaxValue)
                {
                    Accept(closest);
                    result = true;
                }
            }

            if (result)
            {
                NotifyChanged();
            }

            return result;
        }

        public void Average(out double averageX, out double averageY)
        {
            lock (syncLock)
            {
                // Both axes divide by the same count, so with none accepted both come out NaN.
                averageX = sumX / count;
                averageY = sumY / count;
            }
        }

        public Point Average()
        {
            Average(out var averageX, out var averageY);
            return new Point(averageX, averageY);
        }

        public void Median(out double medianX, out double medianY)
        {
            lock (syncLock)
            {
                // Each axis takes its own median, so the result need not be one of the points. For
                // example, (0,0), (1,5) and (9,1) give (1,1).
                medianX = acceptedItems.Select(xSelector).Median();
                medianY = acceptedItems.Select(ySelector).Median();
            }
        }

        public Point Median()
        {
            this.Median(out var medianX, out var medianY);
            return new Point(medianX, medianY);
        }

        public void Variance(out double varianceX, out double varianceY)
        {
            // Fewer than two accepted items give NaN on both axes, since the n − 1 divisor would
            // be zero or below.
            if (count < 2)
            {
                varianceX = double.NaN;
                varianceY = double.NaN;
                return;
            }

            lock (syncLock)
            {
                Point mean = Average();
                double sumSquaresX = 0.0;
                double sumSquaresY = 0.0;
                foreach (T acceptedItem in acceptedItems)
                {
                    // Each axis is divided by n − 1, as in Fix.Variance. X values 0 and 2 give
                    // mean 1 and (1 + 1) / 1 = 2.
                    sumSquaresX += (xSelector.Invoke(acceptedItem) - mean.X) * (xSelector.Invoke(acceptedItem) - mean.X);
                    sumSquaresY += (ySelector.Invoke(acceptedItem) - mean.Y) * (ySelector.Invoke(acceptedItem) - mean.Y);
                }

                varianceX = sumSquaresX / (count - 1);
                varianceY = sumSquaresY / (count - 1);
            }
        }

        public Point Variance()
        {
            Variance(out var varianceX, out var varianceY);
            return new Point(varianceX, varianceY);
        }

        public void StandardDeviation(out double standardDeviationX, out double standardDeviationY)
        {
            lock (syncLock)
            {
                // The deviations are the square roots of the per-axis variances, so they are NaN
                // whenever those are.
                Point variance = Variance();
                standardDeviationX = Math.Sqrt(variance.X);
                standardDeviationY = Math.Sqrt(variance.Y);
            }
        }

        public Point StandardDeviation()
        {
            StandardDeviation(out var standardDeviationX, out var standardDeviationY);
            return new Point(standardDeviationX, standardDeviationY);
        }

        /// <summary>
        /// Sample covariance, divided by n−1 to match Variance. For example, (0,0) and (2,2) give
        /// mean (1,1) and (1+1)/1 = 2.
        /// </summary>
        public double Covariance()
        {
            lock (syncLock)
            {
                Point mean = Average();
                double sumProducts = 0.0;
                foreach (T acceptedItem in acceptedItems)
                {
                    sumProducts += (xSelector.Invoke(acceptedItem) - mean.X) * (ySelector.Invoke(acceptedItem) - mean.Y);
                }

                return sumProducts / (count - 1);
            }
        }

        public void CalculateErrorEllipse(out double centerX, out double centerY, out double semiMajorAxis, out double semiMinorAxis, out double azimuth)
        {
            lock (syncLock)
            {
                // This overload treats the deviations as metres and the covariance as square
                // metres whatever LengthUnit holds, and it returns the azimuth in decimal degrees.
                Point mean = Average();
                centerX = mean.X;
                centerY = mean.Y;
                Point standardDeviation = StandardDeviation();
                double covariance = Covariance();
                ErrorEllipse errorEllipse = ErrorEllipse.Calculate(ElleVo.Common.Units.Length.FromMetres(standardDeviation.X), ElleVo.Common.Units.Length.FromMetres(standardDeviation.Y), ElleVo.Common.Units.Area.FromSquareMetres(covariance));
                semiMajorAxis = errorEllipse.SemiMajorAxis.Value;
                semiMinorAxis = errorEllipse.SemiMinorAxis.Value;
                azimuth = errorEllipse.Azimuth.DecimalDegrees;
            }
        }

        public ErrorEllipse CalculateErrorEllipse()
        {
            lock (syncLock)
            {
                Average();
                Point standardDeviation = StandardDeviation();
                double covariance = Covariance();
                // A set LengthUnit decides both the length unit and the area unit of the
                // covariance. Otherwise both follow the projected 2D unit of Length.
                if (LengthUnit.HasValue)
                {
                    ElleVo.Common.Units.AreaUnit areaUnit = ((LengthUnit != 0) ? AreaUnit.SquareMetres : AreaUnit.SquareInternationalFeet);
                    return ErrorEllipse.Calculate(ElleVo.Common.Units.Length.FromUnit(standardDeviation.X, LengthUnit.Value), ElleVo.Common.Units.Length.FromUnit(standardDeviation.Y, LengthUnit.Value), new ElleVo.Common.Units.Area(covariance, areaUnit));
                }

                ElleVo.Common.Units.AreaUnit projectedAreaUnit = ((ElleVo.Common.Units.Length.Projected2DUnitOfMeasureCode != 0) ? AreaUnit.SquareMetres : AreaUnit.SquareInternationalFeet);
                return ErrorEllipse.Calculate(ElleVo.Common.Units.Length.FromProjected2D(standardDeviation.X), ElleVo.Common.Units.Length.FromProjected2D(standardDeviation.Y), new ElleVo.Common.Units.Area(covariance, projectedAreaUnit));
            }
        }

        public double OneSigmaErrorCircle()
        {
            // Returns the mean of the two deviations, so σx = 2 and σy = 4 give 3.
            Point sigma = StandardDeviation();
            return 0.5 * (sigma.X + sigma.Y);
        }

        public double CEP()
        {
            // Uses the common 0.589(σx + σy) approximation of circular error probable. σx = 2 and
            // σy = 4 give 0.589 × 6 = 3.534.
            Point sigma = StandardDeviation();
            return 0.589 * (sigma.X + sigma.Y);
        }

        public double OneDRMS()
        {
            // Returns the distance root mean square, the root of the summed variances. σx = 2 and
            // σy = 4 give √20 ≈ 4.472.
            Point sigma = StandardDeviation();
            return Math.Sqrt(sigma.X * sigma.X + sigma.Y * sigma.Y);
        }

        public double CircularMapAccuracyStandard()
        {
            // Scales the one-sigma circle by ConfidenceLevels.K_2D_90.
            return ConfidenceLevels.K_2D_90 * OneSigmaErrorCircle();
        }

        public double TwoDRMS()
        {
            // Returns twice the DRMS, so the deviations above give about 8.944.
            return 2.0 * OneDRMS();
        }

        public MathUtils.Histogram GetHistogramX(int numBuckets)
        {
            lock (syncLock)
            {
                // Each axis histogram needs at least two accepted items and at least one bucket;
                // otherwise null is returned.
                if (acceptedItems.Count > 1 && numBuckets > 0)
                {
                    return new MathUtils.Histogram(acceptedItems.Select(xSelector), numBuckets, MathUtils.HistogramDataType.Standard);
                }

                return null;
            }
        }

        public MathUtils.Histogram GetHistogramY(int numBuckets)
        {
            lock (syncLock)
            {
                if (acceptedItems.Count > 1 && numBuckets > 0)
                {
                    return new MathUtils.Histogram(acceptedItems.Select(ySelector), numBuckets, MathUtils.HistogramDataType.Standard);
                }

                return null;
            }
        }

        public void Cleanup()
        {
            // Drops every subscriber at once so the fix no longer holds references to them.
            Changed = null;
        }
    }
}
