/*
 * Read-only view model that exposes a ProfileData object's chart titles, formats and point series
 * to bindings, and derives axis bounds from the points. The constructor stores the data and
 * substitutes an empty ProfileData for null, and most properties forward straight to it. The axis
 * properties combine all the series through allItems and pad each bound by 5% of the data range.
 * Unless an explicit bound is set, the X bounds are mirrored so the axis is symmetric about zero.
 * When EqualScaling is on, the Y bounds reuse the X bounds so both axes share one scale.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.ViewModel
{
    public class ProfileDataViewModel : ViewModelBase
    {
        private ProfileData profileData;

        public ProfileDataViewModel(ProfileData item, bool isYAxisInverted = false)
        {
            IsYAxisInverted = isYAxisInverted;
            // A null item is replaced by a new ProfileData so the forwarding getters read from an
            // object instead of dereferencing null.
            if (item == null)
            {
                profileData = new ProfileData();
                return;
            }

            profileData = item;
        }

        public string ChartTitle => profileData.ChartTitle;

        public string XAxisTitle => profileData.XAxisTitle;

        public string YAxisTitle => profileData.YAxisTitle;

        public double XAxisLabelAngle => profileData.XAxisLabelAngleDegrees;

        public string XUnitOfMeasure => profileData.XUnitOfMeasure;

        public string YUnitOfMeasure => profileData.YUnitOfMeasure;

        public string XStringFormat => profileData.XStringFormat;

        public string YStringFormat => profileData.YStringFormat;

        public IList<ProfileItem> Profile => profileData.Profile;
        public IList<ProfileItem> Profile2 => profileData.Profile2;
        public IList<ProfileItem> Points => profileData.Points;
        public IList<ProfileItem> Points2 => profileData.Points2;
        public IList<ProfileItem> LineData => profileData.LineData;

        public string ProfileTitle => profileData.ProfileTitle;
        public string Profile2Title => profileData.Profile2Title;
        public string PointsTitle => profileData.PointsTitle;
        public string Points2Title => profileData.Points2Title;

        public bool EqualScaling => profileData.EqualScaling;

        public bool ShowLegend => profileData.ShowLegend;

        /// <summary>
        /// Returns NaN when HasSetInterval is false, instead of the stored Interval value.
        /// </summary>
        public double Interval => (profileData.HasSetInterval ? profileData.Interval : double.NaN);

        /// <summary>
        /// One fifth of the Y data range, rounded to a whole number; for example, a range of 23
        /// gives 4.6, which rounds to 5.
        /// </summary>
        public double VerticalInterval => (System.Math.Round(YAxisRange / 5.0d, 0));
        public bool IsYAxisInverted { get; set; }

        public double StartingValue => profileData.StartingValue;
        public double EndingValue => profileData.EndingValue;
        /// <summary>
        /// Recomputed on every read, so each axis getter enumerates all series several times; Union
        /// also drops items that compare equal, across series as well as within one.
        /// </summary>
        private IEnumerable<ProfileItem> allItems => Profile.Union(Points).Union(LineData).Union(Profile).Union(Profile2).Union(Points2);

        public double XAxisRange
        {
            get
            {
                // With no points at all, a placeholder range of 2 is returned.
                if (!allItems.Any())
                {
                    return 2.0d;
                }

                return allItems.Select(s => s.XValue).Max() - allItems.Select(s => s.XValue).Min();
            }
        }

        public double MinimumXAxisValue
        {
            get
            {
                if (!allItems.Any())
                {
                    return 1.0d;
                }

                if (profileData.HasMinXAxisValue)
                {
                    return profileData.MinXAxisValue;
                }

                // Padding is 5% of the X range on each side; with EqualScaling the bounds are
                // taken over X and Y values together, but the padding still uses the X range only.
                double minimumXAxisValue = allItems.Select(s => s.XValue).Min() - (XAxisRange * 0.05);
                double maximumXAxisValue = allItems.Select(s => s.XValue).Max() + (XAxisRange * 0.05);
                if (profileData.EqualScaling)
                {
                    minimumXAxisValue = allItems.Select(s => s.XValue).Union(allItems.Select(s => s.YValue)).Min() - (XAxisRange * 0.05);
                    maximumXAxisValue = allItems.Select(s => s.XValue).Union(allItems.Select(s => s.YValue)).Max() + (XAxisRange * 0.05);
                }
                // Mirrors a larger positive maximum to the negative side: X values 2 to 10 give
                // range 8, padding 0.4 and bounds 1.6 and 10.4, so this returns -10.4 and
                // MaximumXAxisValue returns 10.4.
                if (System.Math.Abs(maximumXAxisValue) > System.Math.Abs(minimumXAxisValue) && maximumXAxisValue > 0.0d)
                {
                    return -maximumXAxisValue;
                }

                return minimumXAxisValue;
            }
        }
        public double MaximumXAxisValue
        {
            get
            {
                if (!allItems.Any())
                {
                    return -1.0d;
                }
                if (profileData.HasMaxXAxisValue)
                {
                    return profileData.MaxXAxisValue;
                }

                double minimumXAxisValue = allItems.Select(s => s.XValue).Min() - (XAxisRange * 0.05);
                double maximumXAxisValue = allItems.Select(s => s.XValue).Max() + (XAxisRange * 0.05);
                if (profileData.EqualScaling)
                {
                    minimumXAxisValue = allItems.Select(s => s.XValue).Union(allItems.Select(s => s.YValue)).Min() - (XAxisRange * 0.05);
                    maximumXAxisValue = allItems.Select(s => s.XValue).Union(allItems.Select(s => s.YValue)).Max() + (XAxisRange * 0.05);
                }

                // Counterpart of the mirroring in MinimumXAxisValue: X values -10 to 2 give range
                // 12, padding 0.6 and bounds -10.6 and 2.6, so this returns 10.6 and the minimum
                // stays -10.6.
                if (System.Math.Abs(minimumXAxisValue) > System.Math.Abs(maximumXAxisValue) && minimumXAxisValue < 0.0d)
                {
                    return -minimumXAxisValue;
                }

                return maximumXAxisValue;
            }
        }

        public double YAxisRange
        {
            get
            {
                if (!allItems.Any())
                {
                    return 0.0d;
                }

                double yAxisRange = allItems.Select(s => s.YValue).Max() - allItems.Select(s => s.YValue).Min();
                // A zero range, where all Y values are equal, becomes 1 so the padding and
                // VerticalInterval are based on a non-zero span.
                return (yAxisRange != 0.0d) ? yAxisRange : 1.0d;
            }
        }

        public double MinimumYAxisValue
        {
            get
            {
                if (!allItems.Any())
                {
                    return 0.0d;
                }

                // Under EqualScaling the Y axis takes the X minimum, including its mirroring and
                // any explicit MinXAxisValue.
                if (profileData.EqualScaling)
                {
                    return MinimumXAxisValue;
                }

                return allItems.Select(s => s.YValue).Min() - (YAxisRange * 0.05);
            }
        }
        public double MaximumYAxisValue
        {
            get
            {
                if (!allItems.Any())
                {
                    return 1.0d;
                }

                // Same pattern as the minimum: equal scaling copies the X maximum, otherwise the Y
                // maximum is padded by 5% of YAxisRange.
                if (profileData.EqualScaling)
                {
                    return MaximumXAxisValue;
                }

                return allItems.Select(s => s.YValue).Max() + (YAxisRange * 0.05);
            }
        }

    }
}
