/*
 * Solves for where and when an interceptor moving at constant speed in a straight line can meet a
 * target moving at constant speed along a fixed grid bearing. Both start positions are projected
 * to easting and northing, and the meeting time comes from a quadratic in time. The target's
 * position at that time is converted back to geographic coordinates, together with distance, grid
 * bearing and true azimuth from the interceptor. Input properties notify only when their value
 * changes, while the result properties are plain and are published by one Refresh at the end of
 * Calculate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using Caliburn.Micro;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    class InterceptViewModel : WindowBase
    {
        private Geographic2D interceptorLocation;
        private Speed interceptorSpeed;
        private Geographic2D targetStartLocation;
        private Speed targetSpeed;
        private Angle targetGridBearing;
        private RelayCommand calculateCommand;
        private AsyncDelegateCommand<IAcceptPosition> copyPositionToCommand;

        public InterceptViewModel()
        {
            this.DisplayName = "Intercept Calculator;";
            this.InterceptorSpeed = Speed.FromKnots(8.5);
            this.TargetSpeed = Speed.FromKnots(3.5);
            this.TargetGridBearing = Angle.FromDegrees(0.0);
        }


        public Geographic2D InterceptorLocation
        {
            get => this.interceptorLocation;
            set
            {
                // The static Equals copes with a null on either side; the Speed and Angle setters
                // call Equals on the new value instead.
                if (Equals(value, this.interceptorLocation))
                    return;
                this.interceptorLocation = value;
                NotifyOfPropertyChange(nameof(InterceptorLocation));
            }
        }

        public Speed InterceptorSpeed
        {
            get => this.interceptorSpeed;
            set
            {
                if (value.Equals(this.interceptorSpeed))
                    return;
                this.interceptorSpeed = value;
                NotifyOfPropertyChange(nameof(InterceptorSpeed));
            }
        }

        public Geographic2D TargetStartLocation
        {
            get => this.targetStartLocation;
            set
            {
                if (Equals(value, this.targetStartLocation))
                    return;
                this.targetStartLocation = value;
                NotifyOfPropertyChange(nameof(TargetStartLocation));
            }
        }

        public Speed TargetSpeed
        {
            get => this.targetSpeed;
            set
            {
                if (value.Equals(this.targetSpeed))
                    return;
                this.targetSpeed = value;
                NotifyOfPropertyChange(nameof(TargetSpeed));
            }
        }

        public Angle TargetGridBearing
        {
            get => this.targetGridBearing;
            set
            {
                if (value.Equals(this.targetGridBearing))
                    return;
                this.targetGridBearing = value;
                NotifyOfPropertyChange(nameof(TargetGridBearing));
            }
        }

        /// <summary>
        /// Created once on first access; CanCalculate always returns true, so the command is always
        /// enabled.
        /// </summary>
        public ICommand CalculateCommand => this.calculateCommand ?? (this.calculateCommand =
                                            new RelayCommand(param => this.Calculate(), param => this.CanCalculate()));

        void Calculate()
        {
            // With easting from the sine and northing from the cosine, a bearing of 0 degrees
            // moves the target along northing and 90 degrees along easting.
            double target_vx = this.TargetSpeed.MetresPerSecond* Math.Sin(this.TargetGridBearing.Radians);
            double target_vy = this.TargetSpeed.MetresPerSecond * Math.Cos(this.TargetGridBearing.Radians);

            var targetStart = TargetStartLocation.ToProjected2D();
            var interceptor = InterceptorLocation.ToProjected2D();

            // Offset of the target from the interceptor, in metres on the projection.
            var deltaX = targetStart.Easting.Metres - interceptor.Easting.Metres;
            var deltaY = targetStart.Northing.Metres - interceptor.Northing.Metres;

            // Setting the distance to the moving target equal to the interceptor's reach gives
            // a·t² + 2(d·v)t + |d|² = 0, where a is this value, d the offset and v the target
            // velocity. b is −(d·v)/a, so the roots are b plus or minus the square root below.
            // With equal speeds a is zero, and the divisions end in NaN, which leads to the
            // no-intercept message.
            var tempA = (target_vx * target_vx + target_vy * target_vy - this.InterceptorSpeed.MetresPerSecond * this.InterceptorSpeed.MetresPerSecond);
            var b = -(deltaX * target_vx + deltaY * target_vy) / tempA;

            // With a negative discriminant, meaning no intercept is possible, this is NaN and no
            // intercept is reported.
            var tempB = Math.Sqrt(b * b - (deltaX * deltaX+ deltaY * deltaY) / tempA);

            // Example: a target 1000 m due north heading north at 1 m/s, interceptor at 2 m/s,
            // gives a = −3, b ≈ 333.3 and a root term √(111111 + 333333) ≈ 666.7. The roots are
            // 1000 s and −333.3 s, and at 1000 s the target is 2000 m north, matching the
            // interceptor's reach.
            double root1 = b + tempB;
            double root2 = b - tempB;

            double minRoot = Math.Min(root1, root2);
            double maxRoot = Math.Max(root1, root2);

            // Prefers the earliest future time; if both roots are negative no intercept is
            // possible. For example, a target 1000 m away closing at 3.5 knots
            // against an interceptor at 8.5 knots has one positive root.
            double timeToIntercept = minRoot > 0 ? minRoot : maxRoot;
            // Written as a negated >= so that a NaN time also takes this branch. A time of exactly
            // zero, when both start at the same point, is accepted.
            if (!(timeToIntercept >= 0))
            {
                MessageBox.Show("No intercept is possible.", "Error");
                return;
            }
           

            this.TimeToIntercept = TimeSpan.FromSeconds(timeToIntercept);

            // The meeting point is the target's projected start advanced by its velocity for the
            // intercept time.
            double target_x2 = targetStart.Easting.Metres + timeToIntercept * target_vx;
            double target_y2 = targetStart.Northing.Metres + timeToIntercept * target_vy;

            var targetIntercept = new Projected2D(Length.FromMetres(target_x2), Length.FromMetres(target_y2));


            this.InterceptLocation = targetIntercept.ToGeographic2D();
            // Distance is measured from the interceptor's starting location to the meeting point.
            this.InterceptDistance = this.InterceptLocation.DistanceTo(this.InterceptorLocation);
            this.InterceptBearing = Angle.Bearing(interceptor,targetIntercept);
            // The bearing above is taken between projected points; ToTrue converts it using the
            // interceptor's location.
            this.InterceptAzimuth = this.InterceptBearing.ToTrue(this.InterceptorLocation);

            // Needed because the result properties below raise no change notification of their
            // own.
            this.Refresh();
        }

        public bool CanCalculate()
        {
            return true;
        }

        #region Calculation
        public Geographic2D InterceptLocation { get; set; }
        public TimeSpan TimeToIntercept { get; set; }

        /// <summary>
        /// Formatted with two decimals; for example, 5400 seconds shows as 1.50.
        /// </summary>
        public string TimeToInterceptHours => this.TimeToIntercept.TotalHours.ToString("0.00");
        public Length InterceptDistance { get; set; }
        public Angle InterceptBearing { get; set; }

        public Angle InterceptAzimuth { get; set; }
        #endregion
        /// <summary>
        /// Builds a new list on every read, asking IoC for all IAcceptPosition handlers and
        /// offering only those that take a single point. Each item passes its handler as the
        /// command parameter.
        /// </summary>
        public IEnumerable<WPFMenuItem> MenuOptions
        {
            get
            {
                var menus = new List<WPFMenuItem>();

                var handlers = IoC.GetAll<IAcceptPosition>();
                if (handlers.Any())
                {
                    foreach (var handler in handlers.Where(h => h.RequireMultiplePoints == false))
                    {
                        menus.Add(new WPFMenuItem(handler.Name) {ToolTip = handler.Description, Command = this.CopyPositionToCommand, CommandParameter = handler});
                    }
                }

                return menus;
            }
        }

        public ICommand CopyPositionToCommand => this.copyPositionToCommand ?? (this.copyPositionToCommand =
                                                     new AsyncDelegateCommand<IAcceptPosition>(param =>
                                                             this.CopyPositionTo(param), param =>
                                                         this.CanCopyPosition(param)));


        /// <summary>
        /// Mirrors the menu filter, so a null parameter or a multi-point handler leaves the command
        /// disabled.
        /// </summary>
        bool CanCopyPosition(IAcceptPosition handler)
        {
            if (handler == null)
                return false;
            if (handler.RequireMultiplePoints)
                return false;

            return true;
        }

        /// <summary>
        /// Sends the current InterceptLocation under the name Intercept with a zero display
        /// elevation; before a successful Calculate it still holds its default. Any exception from
        /// the handler is shown in a message box, not rethrown.
        /// </summary>
        async Task CopyPositionTo(IAcceptPosition handler)
        {
            if (handler != null)
            {
                try
                {
                    using (var cts = new System.Threading.CancellationTokenSource())
                    {
                        try
                        {
                            await handler.AcceptPosition("Intercept", string.Empty, string.Empty, this.InterceptLocation, ElleVo.Common.Units.Length.FromDisplayElevation(0.0), true);
                        }
                        catch (Exception exp)
                        {
                            MessageBox.Show(exp.Message, "Error");
                        }

                       
                    }
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message, "Error");
                }
            }
        }
    }
}
