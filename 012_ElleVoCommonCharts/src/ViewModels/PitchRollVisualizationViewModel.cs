/*
 * Backs a polar pitch/roll display. UpdateLists sorts items into primary and secondary sets on the
 * UI thread and adds a two-point line along the pitch axis for the given heading.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PitchRollVisualizationViewModel : BindableObject
    {
        public PitchRollVisualizationViewModel()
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
        /// Subtracts 90 from the normalized heading to set the chart's start angle. A heading of
        /// 90° gives 0, and a heading of 180° gives 90.
        /// </summary>
        public double StartAngleOffset
        {
            get => heading.Normalize().DecimalDegrees - 90;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Marshals through Dispatcher.Invoke, which blocks until the UI thread finishes, because
        /// the bound collections must change there. The try/catch swallows any exception, so a
        /// failure partway leaves only the items added so far.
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
                        // Items with PriorityIndex 1 update Pitch and Roll. The last of them sets
                        // the values used for the line length.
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

                        // Reads the view model's Pitch and Roll, which hold the latest primary
                        // item, not the item in hand.
                        Angle total = Pitch.Absolute() > Roll.Absolute() ? Pitch.Absolute() : Roll.Absolute();

                        if (total > max)
                        {
                            max = total;
                        }
                    }

                    // Both heading-line points carry the same name and PriorityIndex 1. The second
                    // point's pitch and roll come from rotating max by Angle.Empty minus Heading.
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
