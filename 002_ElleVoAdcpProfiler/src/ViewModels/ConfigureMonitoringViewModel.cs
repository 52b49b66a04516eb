/*
 * Display-settings dialog model that starts as a copy of a status view model's chart settings and
 * lets the user edit them. Row height and the raw-sample count are clamped. The other settings are
 * plain properties that raise no change notification. OK closes the dialog with a true result, and
 * nothing here writes the edited values back to the status view model.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Caliburn.Micro;

using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;

using Screen = Caliburn.Micro.Screen;

namespace ElleVo.AdcpProfiler.ViewModels
{
    internal class ConfigureMonitoringViewModel : Screen
    {
        private ContinuousProfileStatusViewModel statusVM;
        private double rowHeight;
        private int maxRawSamples;
        private RelayCommand okCommand;

        public ConfigureMonitoringViewModel(ContinuousProfileStatusViewModel statusVM)
        {
            DisplayName = "Display Settings";

            this.statusVM = statusVM;

            // Row height is copied straight into the field, so its starting value is not clamped.
            // MaxRawSamples goes through its setter and is clamped.
            rowHeight = statusVM.RowHeight;
            ChartType = statusVM.ChartType;
            MaxRawSamples = statusVM.MaxRawSamples;
            ShowBeamInfo = statusVM.ShowBeamInfo;
            ShowVerticalSpeed = statusVM.ShowVerticalSpeed;
            ChartFontSize = statusVM.ChartFontSize;
            IsBrightMode = statusVM.IsBrightMode;
        }


        public bool ShowBeamInfo { get; set; }

        public bool ShowVerticalSpeed { get; set; }

        public bool IsBrightMode { get; set; }

        public double RowHeight
        {
            get { return rowHeight; }
            set
            {
                // Clamped to 5–1000, so 2 becomes 5.
                rowHeight = MathHelpers.Clamp(value, 5.0, 1000.0);
                NotifyOfPropertyChange(() => RowHeight);
            }
        }

        public double ChartFontSize { get; set; }

        public IEnumerable<ChartType> ChartTypes
        {
            get
            {
                yield return ChartType.Polar;
                yield return ChartType.TimeSeries;
            }
        }

        public ChartType ChartType { get; set; }

        public int MaxRawSamples
        {
            get { return maxRawSamples; }
            set
            {
                // Clamped to 1–500, so 0 becomes 1 and 800 becomes 500.
                maxRawSamples = MathHelpers.Clamp(value, 1, 500);
                NotifyOfPropertyChange(() => MaxRawSamples);
            }
        }

        public ICommand OkCommand
        {
            get
            {
                // The command is created on first access and then reused. CanOk always returns
                // true, so OK is never disabled.
                return okCommand ?? (okCommand = new RelayCommand(param => Ok(), param => CanOk()));
            }
        }

        private void Ok()
        {
            TryClose(true);
        }

        public bool CanOk()
        {
            return true;
        }
    }
}
