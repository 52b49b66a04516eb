/*
 * Maintains a scatter plot of XY position samples from an XYFix, split into accepted and rejected
 * sets, and derives from them an average, the sigma39 and sigma95 spreads, an error ellipse and
 * equal-scale axis limits for an attached view. Setting XYFix subscribes to its Changed event.
 * Every change runs Update, which recomputes all cached fields in one pass and then refreshes the
 * bindings. Changes can come from the fix itself, from ShowAllData, or from the reject and accept
 * methods and commands. Edits pass the canExecuteEdit check first and set a dirty flag that
 * enables SaveChangesCommand. Saving clears that flag and raises XyScatterPlotDataCanBeSaved.
 */
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Extensions;
using ElleVo.Common.Fixes;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.Common.Commands;

namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// T only types the XYFix that is wrapped; all plotting works on WPF Points taken from it.
    /// </summary>
    public class ScatterPlotViewModel<T> : ScatterPlotViewModel
    {
        /// <summary>
        /// Checked before every reject or accept, whether it comes through a public method or a
        /// command, so an edit is silently ignored while it returns false.
        /// </summary>
        private readonly Func<bool> canExecuteEdit;

        /// <summary>
        /// Standard .NET numeric format applied to every coordinate in the string properties; the
        /// default "N3" gives three decimals.
        /// </summary>
        private readonly string doubleFormatStr;
        private Point targetPosition;

        // Child objects managed by this view model
        private XYFix<T> xyFix;
        /// <summary>
        /// Filled by Update from the fix's accepted values; RejectPosition and
        /// CanRejectFurthestPosition read its Count.
        /// </summary>
        private IList<Point> acceptedPositions;
        /// <summary>
        /// Holds only the rejected values that pass FilterRejectedPoint, so with ShowAllData off it
        /// can be shorter than the fix's RejectedCount.
        /// </summary>
        private IList<Point> rejectedPositions;
        private int acceptedPositionCount;
        private int rejectedPositionCount;
        /// <summary>
        /// Rejected count divided by accepted count, recomputed in Update; for example 3 rejected
        /// and 12 accepted gives 0.25.
        /// </summary>
        private double rejectedToAcceptedRatio;
        private IList<ErrorEllipseViewModel> errorEllipses;
        private Point sigma39;
        private Point sigma95;
        private Point positionAverage;

        // Track if xyFix data has changed
        private bool isXyDataDirty;
        private bool showAllData;
        /// <summary>
        /// Static, so it is shared by every instance with the same T; each new instance starts with
        /// the last ShowTarget value chosen in any of them.
        /// </summary>
        private static bool showTargetState = true;
        private bool showTarget;
        private double minimumX;
        private double maximumX;
        private double minimumY;
        private double maximumY;
        private RelayCommand rejectFurthestPositionCommand;
        private RelayCommand acceptClosestPositionCommand;
        private RelayCommand saveChangesCommand;

        public ScatterPlotViewModel(string doubleFormatStr = "N3", Func<bool> canExecuteEdit = null)
        {
            showAllData = true;
            this.doubleFormatStr = doubleFormatStr;
            // With no predicate supplied, edits are allowed according to Security.IsUser.
            this.canExecuteEdit = canExecuteEdit == null ? () => Security.IsUser : canExecuteEdit;
            // IsTargetPosition treats a point with a NaN coordinate as no target, so nothing is
            // drawn and the delta shows N/A.
            targetPosition = InvalidPoint;
            showTarget = showTargetState;
            ToolBarVisibility = true;
        }

        public bool ShowAllData
        {
            get
            {
                return showAllData;
            }

            set
            {
                if (showAllData != value)
                {
                    showAllData = value;
                    NotifyOfPropertyChange(() => ShowAllData);

                    // The rejected-point filter depends on this flag, so the cached lists have to
                    // be rebuilt.
                    Update();
                }
            }
        }

        public Point TargetPosition
        {
            get
            {
                return targetPosition;
            }

            set
            {
                if (value != targetPosition)
                {
                    targetPosition = value;
                    // Only target-dependent properties are raised; Update is not run, so the axis
                    // limits take the new target into account only at the next Update.
                    NotifyOfPropertyChange(() => DisplayPositions);
                    NotifyOfPropertyChange(() => DeltaToTarget);
                    NotifyOfPropertyChange(() => DeltaToTargetString);
                }
            }
        }

        private bool IsTargetPosition
        {
            get
            {
                return !double.IsNaN(targetPosition.X) && !double.IsNaN(targetPosition.Y);
            }
        }

        public bool ShowTarget
        {
            get
            {
                return showTarget;
            }

            set
            {
                if (showTarget == value)
                {
                    return;
                }

                showTarget = value;
                // Remembered for instances created later.
                showTargetState = value;

                NotifyOfPropertyChange(() => ShowTarget);
                NotifyOfPropertyChange(() => DisplayPositions);
            }
        }

        public XYFix<T> XYFix
        {
            get
            {
                return xyFix;
            }

            set
            {
                if (value != xyFix)
                {
                    // Remove handler
                    if (xyFix != null)
                    {
                        xyFix.Changed -= OnXyFixChanged;
                    }

                    // Change
                    xyFix = value;

                    // Add handler for all new changes
                    if (xyFix != null)
                    {
                        xyFix.Changed += OnXyFixChanged;
                    }
                    else
                    {
                        // Clear cached values
                        acceptedPositions = null;
                        rejectedPositions = null;
                        // Zero counts make the average, sigma and delta strings show N/A and hide
                        // the average marker, even though those Point fields keep their last
                        // values.
                        acceptedPositionCount = 0;
                        rejectedPositionCount = 0;
                        rejectedToAcceptedRatio = 0;
                        errorEllipses = null;
                    }

                    // Update UI
                    Update();
                }
            }
        }

        /// <summary>
        /// Dereferences XYFix directly, so read it only while a fix is set.
        /// </summary>
        public bool IsProjected => XYFix.LengthUnit == Length.Projected2DUnitOfMeasureCode;

        private void OnXyFixChanged(object sender, EventArgs e)
        {
            // Any change in the fix recomputes every cached value and refreshes the bindings.
            Update();
        }

        // UI and calculated/derived state

        public IEnumerable<Point> AcceptedPositions
        {
            get
            {
                return acceptedPositions;
            }
        }

        public IEnumerable<Point> RejectedPositions
        {
            get
            {
                return rejectedPositions;
            }
        }

        public double RejectedToAcceptedRatio
        {
            get
            {
                return rejectedToAcceptedRatio;
            }
        }

        public string TotalAndAcceptedPositionCount
        {
            get
            {
                // With no fix, the count label is blank rather than "0/0".
                if (xyFix == null)
                {
                    return string.Empty;
                }

                // Shows total then accepted; for example 9 accepted and 3 rejected gives "12/9".
                return string.Format("{0}/{1}", xyFix.AcceptedCount + xyFix.RejectedCount, xyFix.AcceptedCount);
            }
        }

        public IEnumerable<ErrorEllipseViewModel> ErrorEllipses
        {
            get
            {
                return errorEllipses;
            }
        }

        public IEnumerable<DisplayPosition> DisplayPositions
        {
            get
            {
                // A new list is built on each read, so raising DisplayPositions is enough for the
                // chart to pick up a changed target or visibility.
                var result = new List<DisplayPosition>();

                // Add position average to display
                if (xyFix != null && acceptedPositionCount > 0)
                {
                    // "A" marks the average of the accepted positions in green; it only appears
                    // while at least one position is accepted.
                    result.Add(new DisplayPosition { Label = "A", Position = this.PositionAverage, Brush = Brushes.Green });
                }

                // Add target to display
                if (this.IsTargetPosition && ShowTarget)
                {
                    result.Add(new DisplayPosition { Label = "T", Position = this.TargetPosition, Brush = Brushes.Red });
                }

                return result;
            }
        }

        /// <summary>
        /// Set in Update from the fix's StandardDeviation; Sigma95 and the rejected-point filter
        /// are both derived from it.
        /// </summary>
        public Point Sigma39
        {
            get
            {
                return sigma39;
            }
        }

        public string Sigma39String
        {
            get
            {
                // With no accepted positions, the sigma values are not meaningful, so both axes
                // read N/A.
                if (acceptedPositionCount <= 0)
                {
                    return string.Format("X: N/A;  Y: N/A");
                }

                return string.Format("X: {0};  Y: {1:0}", sigma39.X.ToString(doubleFormatStr), sigma39.Y.ToString(doubleFormatStr));
            }
        }

        public Point Sigma95
        {
            get
            {
                return sigma95;
            }
        }

        public string Sigma95String
        {
            get
            {
                if (acceptedPositionCount <= 0)
                {
                    return string.Format("X: N/A;  Y: N/A");
                }

                return string.Format("X: {0};  Y: {1}", sigma95.X.ToString(doubleFormatStr), sigma95.Y.ToString(doubleFormatStr));
            }
        }

        public Point PositionAverage
        {
            get
            {
                return positionAverage;
            }
        }

        public string PositionAverageString
        {
            get
            {
                if (acceptedPositionCount <= 0)
                {
                    return string.Format("X: N/A;  Y: N/A");
                }

                return string.Format("X: {0};  Y: {1}", PositionAverage.X.ToString(doubleFormatStr), PositionAverage.Y.ToString(doubleFormatStr));
            }
        }

        public Point DeltaToTarget
        {
            get
            {
                // Returns the origin rather than a delta when there is no target or no accepted
                // position, matching the N/A text below.
                if (!this.IsTargetPosition || acceptedPositionCount <= 0)
                {
                    return new Point();
                }

                // Average minus target; for example, average (10.5, 20) and target (10, 21) give
                // (0.5, -1).
                return new Point(PositionAverage.X - TargetPosition.X, PositionAverage.Y - TargetPosition.Y);
            }
        }

        public string DeltaToTargetString
        {
            get
            {
                if (!this.IsTargetPosition || acceptedPositionCount <= 0)
                {
                    return string.Format("X: N/A;  Y: N/A");
                }

                return string.Format("X: {0};  Y: {1}", this.DeltaToTarget.X.ToString(doubleFormatStr), this.DeltaToTarget.Y.ToString(doubleFormatStr));
            }
        }

        // Notifications
        public event EventHandler<EventArgs> XyScatterPlotDataCanBeSaved;

        /// <summary>
        /// Exceptions from subscribers are traced rather than rethrown so a failing save handler
        /// cannot break the command that raised it; the changes then stay marked as unsaved.
        /// </summary>
        public void NotifyXyScatterPlotDataCanBeSaved()
        {
            // The delegate is copied once, so the null check and the invocation see the same
            // subscriber list.
            var handler = this.XyScatterPlotDataCanBeSaved;

            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                    isXyDataDirty = true;
                }
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // The handler is detached only on close; a deactivated but open view model keeps
            // updating on fix changes.
            if (close)
            {
                if (xyFix != null)
                {
                    xyFix.Changed -= OnXyFixChanged;
                }
            }

            base.OnDeactivate(close);
        }

        public void ClearTargetPosition()
        {
            // Writes the field directly instead of using the TargetPosition setter, so only
            // DisplayPositions is re-announced here.
            this.targetPosition = ScatterPlotViewModel.InvalidPoint;

            NotifyOfPropertyChange(() => DisplayPositions);
        }

        public override void RejectPosition(Point item)
        {
            // Reject a position
            if (!canExecuteEdit())
            {
                return;
            }

            // There needs to be a minimum of 3 accepted values to allow them to be rejected, otherwise Standard Deviation cannot be calculated
            if (xyFix != null && acceptedPositions.Count > 2)
            {
                // acceptedPositions is non-null here because assigning a non-null fix always runs
                // Update. The view is refreshed and the data marked dirty only when the fix
                // reports that the point was actually moved.
                if (xyFix.Reject(item))
                {
                    Update();
                    isXyDataDirty = true;
                }
            }
        }

        public override void AcceptPosition(Point item)
        {
            // Accept a position
            if (!canExecuteEdit())
            {
                return;
            }

            // No accepted-count minimum applies to accepting, unlike rejecting.
            if (xyFix != null && xyFix.Accept(item))
            {
                Update();
                isXyDataDirty = true;
            }
        }

        /// <summary>
        /// With ShowAllData off, a rejected point is kept only inside the accepted bounding box
        /// widened by sigma39 on each side. For example, with accepted X from 0 to 10 and sigma39.X
        /// of 2, only rejected points with X between -2 and 12 remain, and the same check applies
        /// to Y.
        /// </summary>
        private static bool FilterRejectedPoint(bool showAllData, Point point, double minX, double maxX, double minY, double maxY, Point sigma39)
        {
            if (showAllData)
            {
                return true;
            }

            return ((point.X >= minX - sigma39.X) && (point.X <= maxX + sigma39.X) && (point.Y >= minY - sigma39.Y) &&
                    (point.Y <= maxY + sigma39.Y));
        }

        public override void Update()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            // Calculate all state based on current acceptedPositions/rejectedPositions
            if (xyFix != null)
            {
                // Cache
                acceptedPositions = this.xyFix.AcceptedValues;

                // An empty accepted set collapses the bounds to 0, so the filter then keeps only
                // rejected points within sigma39 of the origin.
                double minAcceptedX = this.acceptedPositions.Any() ? this.acceptedPositions.Min(s => s.X) : 0;
                double maxAcceptedX = this.acceptedPositions.Any() ? this.acceptedPositions.Max(s => s.X) : 0;
                double minAcceptedY = this.acceptedPositions.Any() ? this.acceptedPositions.Min(s => s.Y) : 0;
                double maxAcceptedY = this.acceptedPositions.Any() ? this.acceptedPositions.Max(s => s.Y) : 0;

                acceptedPositionCount = this.xyFix.AcceptedCount;
                rejectedPositionCount = this.xyFix.RejectedCount;
                rejectedToAcceptedRatio = rejectedPositionCount / (double)acceptedPositionCount;
                // Average and standard deviation come from the fix itself, not from the cached
                // lists.
                positionAverage = this.xyFix.Average();

                sigma39 = this.xyFix.StandardDeviation();
                // sigma95 is sigma39 scaled on both axes by the same constant from
                // ConfidenceLevels.
                sigma95 = new Point(this.sigma39.X * ConfidenceLevels.K_2D_95, this.sigma39.Y * ConfidenceLevels.K_2D_95);

                // This must follow the sigma39 assignment above, because the filter widens the
                // bounds by the freshly computed value.
                this.rejectedPositions =
                    this.xyFix.RejectedValues.Where(s => FilterRejectedPoint(this.ShowAllData, s, minAcceptedX, maxAcceptedX, minAcceptedY, maxAcceptedY, this.sigma39)).ToList();

                // A new list is created on each Update, so a stale ellipse is dropped whenever the
                // conditions below fail.
                errorEllipses = new List<ErrorEllipseViewModel>();

                // An ellipse is only attempted with at least two accepted positions.
                if (acceptedPositionCount > 1)
                {
                    // Calc error ellipse
                    xyFix.CalculateErrorEllipse(out double x, out double y, out double rx, out double ry, out double angle);

                    // If any of the five outputs is invalid, no ellipse is drawn at all rather
                    // than a partial one.
                    if (x.IsValid() && y.IsValid() && rx.IsValid() && ry.IsValid() && angle.IsValid())
                    {
                        errorEllipses.Add(new ErrorEllipseViewModel { Name = LocalizedResources.Strings.OneSigmaErrorEllipse, X = x, Y = y, SemiMajorAxis = rx, SemiMinorAxis = ry, Azimuth = angle, Brush = Brushes.Magenta });
                    }
                }
                
                // Update Axis extents
                if (view != null)
                {
                    // Axis limits are only recalculated while a view is attached and at least one
                    // point is shown. Otherwise MinimumX..MaximumY keep their previous values.
                    if (acceptedPositions.Any() || rejectedPositions.Any())
                    {
                        //View dimensions 
                        double viewHeight = view.yAxis.ActualHeight;
                        double viewWidth = view.xAxis.ActualWidth;

                        //Find the data to be added to the view
                        double minpointx = double.PositiveInfinity;
                        double maxpointx = double.NegativeInfinity;
                        double minpointy = double.PositiveInfinity;
                        double maxpointy = double.NegativeInfinity;

                        // The extents cover accepted points and only the filtered rejected points,
                        // so hidden rejected points do not stretch the axes.
                        foreach (Point pos in acceptedPositions.Union(rejectedPositions))
                        {
                            if (pos.X < minpointx)
                                minpointx = pos.X;
                            if (pos.X > maxpointx)
                                maxpointx = pos.X;
                            if (pos.Y < minpointy)
                                minpointy = pos.Y;
                            if (pos.Y > maxpointy)
                                maxpointy = pos.Y;
                        }

                        // A valid target is included, so it always stays inside the plotted area.
                        if (TargetPosition.IsValid())
                        {
                            if (TargetPosition.X < minpointx)
                                minpointx = TargetPosition.X;
                            if (targetPosition.X > maxpointx)
                                maxpointx = TargetPosition.X;
                            if (TargetPosition.Y < minpointy)
                                minpointy = TargetPosition.Y;
                            if (TargetPosition.Y > maxpointy)
                                maxpointy = TargetPosition.Y;
                        }

                        //Data span in X and Y directions
                        double xspan = maxpointx - minpointx;
                        double yspan = maxpointy - minpointy;
                        // Each ratio is data units per pixel along one axis, and the larger one is
                        // used for both so a unit spans the same number of pixels on each axis.
                        // For example, xspan 10, yspan 20, width 200 and height 100 give 0.2 and
                        // 0.05. With 0.2 chosen, the X span becomes 40 and the Y span 20, so the X
                        // axis is padded while Y fits exactly.
                        double ratiox = yspan / viewHeight;
                        double ratioy = xspan / viewWidth;
                        //Largest span which will maintain an aspect ratio of 1
                        double maxspan = ratiox > ratioy ? ratiox : ratioy;

                        //Min and max values for X and Y. Increase view size by 10% to add some whitespace around the data
                        //Center
                        double cx = minpointx + xspan / 2;
                        // The span is rebuilt from the shared scale and centred on the data's
                        // midpoint; then each half-range is enlarged by 10%. In the example above,
                        // this gives X at the centre ±22 and Y at the centre ±11.
                        double spanx = maxspan * viewWidth;
                        MinimumX = cx - (spanx / 2) * 1.1;
                        MaximumX = cx + (spanx / 2) * 1.1;
                        double cy = minpointy + yspan / 2;
                        double spany = maxspan * viewHeight;
                        MinimumY = cy - (spany / 2) * 1.1;
                        MaximumY = cy + (spany / 2) * 1.1;
                    }
                }
            }

            // Notify UI of updated bindings
            Refresh();
            stopwatch.Stop();
        }

        public double MinimumX
        {
            get => minimumX;
            set
            {
                // MinimumX raises a notification on every set, while the other three limits skip
                // unchanged values.
                minimumX = value;
                NotifyOfPropertyChange(nameof(MinimumX));
            }
        }

        public double MaximumX
        {
            get => maximumX;
            set
            {
                if (value.Equals(maximumX)) return;
                maximumX = value;
                NotifyOfPropertyChange(nameof(MaximumX));
            }
        }

        public double MinimumY
        {
            get => minimumY;
            set
            {
                if (value.Equals(minimumY)) return;
                minimumY = value;
                NotifyOfPropertyChange(nameof(MinimumY));
            }
        }

        public double MaximumY
        {
            get => maximumY;
            set
            {
                if (value.Equals(maximumY)) return;
                maximumY = value;
                NotifyOfPropertyChange(nameof(MaximumY));
            }
        }

        public ICommand RejectFurthestPositionCommand
        {
            get
            {
                // Created on first read and cached, so the view always binds to the same command
                // instance.
                if (rejectFurthestPositionCommand == null)
                {
                    rejectFurthestPositionCommand = new RelayCommand(
                    param => RejectFurthestPosition(),
                        param => CanRejectFurthestPosition());
                }

                return rejectFurthestPositionCommand;
            }
        }

        private bool CanRejectFurthestPosition()
        {
            // There needs to be a minimum of 3 accepted values to allow them to be rejected, otherwise Standard Deviation cannot be calculated
            if (xyFix != null && acceptedPositions != null && acceptedPositions.Count > 2 && this.canExecuteEdit())
            {
                return true;
            }

            return false;
        }

        private void RejectFurthestPosition()
        {
            // Checked again at execution time because the state may have changed since the
            // command's CanExecute was last queried.
            if (!this.CanRejectFurthestPosition())
            {
                return;
            }

            if (xyFix.RejectFurthest())
            {
                Update();
                isXyDataDirty = true;
            }
        }

        public ICommand AcceptClosestPositionCommand
        {
            get
            {
                if (acceptClosestPositionCommand == null)
                {
                    acceptClosestPositionCommand = new RelayCommand(
                    param => AcceptClosestPosition(),
                        param => CanAcceptClosestPosition());
                }

                return acceptClosestPositionCommand;
            }
        }

        private bool CanAcceptClosestPosition()
        {
            // This counts the filtered rejectedPositions list, so with ShowAllData off the command
            // is disabled when every rejected point is filtered out, even if the fix still holds
            // rejected values.
            if (xyFix != null && rejectedPositions != null && rejectedPositions.Count > 0 && this.canExecuteEdit())
            {
                return true;
            }

            return false;
        }

        private void AcceptClosestPosition()
        {
            if (!this.CanAcceptClosestPosition())
            {
                return;
            }

            if (xyFix.AcceptClosest())
            {
                Update();
                isXyDataDirty = true;
            }
        }

        public ICommand SaveChangesCommand
        {
            get
            {
                if (saveChangesCommand == null)
                {
                    saveChangesCommand = new RelayCommand(
                    param => SaveChanges(),
                        param => HasChanges());
                }

                return saveChangesCommand;
            }
        }

        /// <summary>
        /// Serves as the CanExecute of SaveChangesCommand; it turns true after any successful
        /// reject or accept, and again when a save handler throws.
        /// </summary>
        public bool HasChanges()
        {
            return isXyDataDirty;
        }

        private void SaveChanges()
        {
            // Cleared before notifying; a failing handler marks the changes as unsaved again.
            isXyDataDirty = false;
            NotifyXyScatterPlotDataCanBeSaved();
        }
    }
}
