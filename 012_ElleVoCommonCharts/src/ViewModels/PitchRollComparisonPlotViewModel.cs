/*
 * Backs a polar plot of pitch/roll comparisons. UpdateLists splits items into primary and
 * secondary collections and builds a two-point heading line. Heading drives both that line and
 * StartAngleOffset.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PitchRollComparisonPlotViewModel: BindableObject
    {
        public PitchRollComparisonPlotViewModel()
        {
            PrimarySources = new ObservableCollection<IPitchRollComparisonInfo>();
            SecondarySources = new ObservableCollection<IPitchRollComparisonInfo>();
            HeadingLineSource = new ObservableCollection<IPitchRollComparisonInfo>();
            NumericXTitle = "DX";
            NumericYTitle = "DY";
        }

        #region Properties
        private string numericXTitle;
        public string NumericXTitle
        {
            get => numericXTitle;
            set
            {
                numericXTitle = value;
            }
        }
        private string numericYTitle;
        public string NumericYTitle
        {
            get => numericYTitle;
            set
            {
                numericYTitle = value;
            }
        }

        private Angle pitch;
        public Angle Pitch
        {
            get => pitch;
            set
            {
                pitch = value;
                RaisePropertyChanged(nameof(Pitch));
            }
        }

        private Angle roll;
        public Angle Roll
        {
            get => roll;
            set
            {
                roll = value;
                RaisePropertyChanged(nameof(Roll));
            }
        }

        public ObservableCollection<IPitchRollComparisonInfo> PrimarySources { get; set; }

        public ObservableCollection<IPitchRollComparisonInfo> SecondarySources { get; set; }

        public ObservableCollection<IPitchRollComparisonInfo> HeadingLineSource { get; set; }

        private Angle heading;
        public Angle Heading
        {
            get => heading;
            set
            {
                heading = value;
                RaisePropertyChanged(nameof(Heading));
                RaisePropertyChanged(nameof(StartAngleOffset));
            }
        }

        /// <summary>
        /// Turns the chart so the heading sits at the chart's reference angle. For example, a
        /// heading of 90° gives an offset of 0.
        /// </summary>
        public double StartAngleOffset
        {
            get => heading.Normalize().DecimalDegrees - 90;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs synchronously on the UI thread, because the ObservableCollections are bound to the
        /// view. Exceptions are caught and dropped there, so an exception partway through leaves
        /// the collections only partly filled and nothing reaches the caller. With no primary
        /// items, Pitch and Roll keep their earlier values.
        /// </summary>
        public void UpdateLists(IEnumerable<IPitchRollComparisonInfo> items, Angle dataHeading)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    PrimarySources.Clear();
                    SecondarySources.Clear();
                    HeadingLineSource.Clear();
                    Heading = dataHeading;

                    Angle max = Angle.Empty;
                    foreach (var item in items)
                    {
                        // Only PriorityIndex 1 counts as primary and updates Pitch and Roll. With
                        // several primaries, the last one's values remain.
                        if (item.PriorityIndex == 1)
                        {
                            PrimarySources.Add(item);
                            Pitch = item.Pitch;
                            Roll = item.Roll;
                        }
                        else
                        {
                            SecondarySources.Add(item);
                        }

                        // The larger absolute value of the view model's Pitch and Roll, not the
                        // current item's. A secondary item therefore repeats the most recent
                        // primary's value.
                        Angle total = Pitch.Absolute() > Roll.Absolute() ? Pitch.Absolute() : Roll.Absolute();

                        if (total > max)
                        {
                            max = total;
                        }
                    }

                    // The line length comes from max. The first point uses all-Empty angles, and
                    // the second uses max with Angle.Empty minus Heading passed to
                    // RotatePitchRoll. Both points get PriorityIndex 1.
                    max = Angle.Empty - max;
                    var name = $"Pitch Axis: Hdg {Heading.ToDisplayAngleString()}";
                    HeadingLineSource.Add(new PitchRollComparisonInfo(Angle.Empty, Angle.Empty, Angle.Empty, 0, Length.Empty, Length.Empty, Length.Empty, Length.Empty, 1, name));

                    PitchRollRotator.RotatePitchRoll(max, Angle.Empty, Angle.Empty - Heading, out Angle pitch, out Angle roll);

                    HeadingLineSource.Add(new PitchRollComparisonInfo(pitch, roll, Angle.Empty, 90, Length.Empty, Length.Empty, Length.Empty, Length.Empty, 1, name));
                }
                catch
                {
                }
            });
        }
        #endregion
    }
}
