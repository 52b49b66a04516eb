/*
 * A tool pane, preferring the right-hand side, that charts live tracking values from one chosen
 * guidance calculation. Setting SelectedGuidanceCalculation moves the Updated subscription to the
 * new calculation. Each update is turned into a GuidanceTrackingData record and appended to the
 * inner GuidanceTrackingViewModel, or clears the chart when the calculation has no tracking. The
 * Configure command opens a dialog filled from the chart's current marker and history settings and
 * copies the values back only when the dialog returns true. SaveState and LoadState keep the chart
 * settings as a child element and the calculation as an id attribute, which is looked up on load
 * across every registered guidance service.
 */
using Caliburn.Micro;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.LocalizedResources;
using ElleVo.Guidance.Models;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Guidance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance for each request, so every open pane has its own
    /// selection, subscription and chart.
    /// </summary>
    [Export(typeof(GuidanceTrackingToolViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GuidanceTrackingToolViewModel : Tool
    {
        /// <summary>
        /// While non-null, this calculation has GuidanceCalculationUpdated attached to its Updated
        /// event; only the property setter changes it, so the handler moves with it.
        /// </summary>
        private GuidanceCalculation selectedGuidanceCalculation;
        private RelayCommand saveChartCommand;
        private RelayCommand configureCommand;

        public GuidanceTrackingToolViewModel()
        {
            // The chart is created once here and never swapped by this class; ShowLine is turned
            // off for this pane.
            DisplayName = ElleVo.Guidance.LocalizedResources.Strings.GuidanceTracking;

            GuidanceTrackingViewModel = new GuidanceTrackingViewModel()
            {
                ShowLine = false
            };
        }

        public GuidanceCalculation SelectedGuidanceCalculation
        {            
            get
            {
                return selectedGuidanceCalculation;
            }
            set
            {
                // Detaching from the old calculation first stops it from pushing data into this
                // chart and from keeping this view model referenced. Assigning the same instance
                // again detaches and re-attaches it, so it still has exactly one handler;
                // assigning null just detaches.
                if (selectedGuidanceCalculation != null)
                {
                    selectedGuidanceCalculation.Updated -= GuidanceCalculationUpdated;
                }
                
                selectedGuidanceCalculation = value;

                if (selectedGuidanceCalculation != null)
                {
                    selectedGuidanceCalculation.Updated += GuidanceCalculationUpdated;
                }
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Only a real close drops the selection and its event handler; a plain deactivation
            // keeps tracking, so the chart goes on filling while the pane is inactive.
            if (close)
            {
                SelectedGuidanceCalculation = null;
            }
            
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Chooses by the sender's runtime type how to read its tracking values. A point-to-route
        /// calculation is charted through the point-to-point tracking of its current segment,
        /// ToEndOfSegment. The two 3D kinds fill only Azimuth and TrueRange, leaving the other
        /// fields at their defaults. A missing tracking object clears the chart, and a sender of
        /// any other type is ignored, leaving the chart as it was.
        /// </summary>
        private void GuidanceCalculationUpdated(object sender, EventArgs e)
        {
            if (sender is PointToPointGuidance)
            {
                var tracking = (sender as PointToPointGuidance).PointToPointTracking;

                if (tracking != null)
                {
                    // create and add item
                    var data = new GuidanceTrackingData
                    {
                        Bearing = tracking.LineData.Bearing,
                        Azimuth = tracking.LineData.Azimuth,
                        GridRange = tracking.LineData.HorizDistanceGrid,
                        TrueRange = tracking.LineData.HorizDistanceTrue,
                        Vmg = tracking.VMG,
                        VertVmg = tracking.VertVMG,
                        HorzVmg = tracking.HorzVMG,
                        Tti = tracking.TTI,
                        Toi = tracking.TOI,
                        ResidualVmg = tracking.ResidualVMG,
                        Cmg = tracking.CMG
                    };

                    GuidanceTrackingViewModel.AddToData(data);
                }
                else
                {
                    GuidanceTrackingViewModel.ClearData();
                }
            }
            else if (sender is PointToRouteGuidance)
            {
                var tracking = (sender as PointToRouteGuidance).PointToRouteTracking;

                if (tracking != null)
                {
                    // pass to the segment being tracked
                    var ptPTTracking = tracking.ToEndOfSegment;

                    if (ptPTTracking != null)
                    {
                        // create and add item
                        var data = new GuidanceTrackingData
                        {
                            Bearing = ptPTTracking.LineData.Bearing,
                            Azimuth = ptPTTracking.LineData.Azimuth,
                            GridRange = ptPTTracking.LineData.HorizDistanceGrid,
                            TrueRange = ptPTTracking.LineData.HorizDistanceTrue,
                            Vmg = ptPTTracking.VMG,
                            VertVmg = ptPTTracking.VertVMG,
                            HorzVmg = ptPTTracking.HorzVMG,
                            Tti = ptPTTracking.TTI,
                            Toi = ptPTTracking.TOI,
                            ResidualVmg = ptPTTracking.ResidualVMG,
                            Cmg = ptPTTracking.CMG
                        };

                        GuidanceTrackingViewModel.AddToData(data);
                    }
                    else
                    {
                        GuidanceTrackingViewModel.ClearData();
                    }
                }
                else
                {
                    GuidanceTrackingViewModel.ClearData();
                }
            }
            else if (sender is Point3DToLine3DGuidance)
            {
                var tracking = (sender as Point3DToLine3DGuidance).TrackingData;

                if (tracking != null)
                {
                    var data = new GuidanceTrackingData
                    {
                        Azimuth = tracking.Azimuth,
                        TrueRange = tracking.Range
                    };

                    GuidanceTrackingViewModel.AddToData(data);
                }
                else
                {
                    GuidanceTrackingViewModel.ClearData();
                }
            }
            else if (sender is Line3DToLine3DGuidance)
            {
                var tracking = (sender as Line3DToLine3DGuidance).TrackingData;

                if (tracking != null)
                {
                    var data = new GuidanceTrackingData
                    {
                        Azimuth = tracking.Azimuth,
                        TrueRange = tracking.Range
                    };

                    GuidanceTrackingViewModel.AddToData(data);
                }
                else
                {
                    GuidanceTrackingViewModel.ClearData();
                }
            }
        }

        public override PaneLocation PreferredLocation
        {
            get { return PaneLocation.Right; }
        }

        public GuidanceTrackingViewModel GuidanceTrackingViewModel { get; set; }

        /// <summary>
        /// The command is created on first read and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand SaveChartCommand
        {
            get
            {
                if (saveChartCommand == null)
                {
                    saveChartCommand = new RelayCommand(
                        param =>
                        {
                            SaveChart();
                        },
                        param =>
                        {
                            return CanSaveChart();
                        });
                }
                return saveChartCommand;
            }
        }

        private void SaveChart()
        {
            GuidanceTrackingViewModel.TriggerSaveChart();
        }

        /// <summary>
        /// Returns true unconditionally, so the save-chart command is always enabled.
        /// </summary>
        public bool CanSaveChart()
        {
            return true;
        }

        public ICommand ConfigureCommand
        {
            get
            {
                if (configureCommand == null)
                {
                    configureCommand = new RelayCommand(
                        param => { Configure(); },
                        param => { return CanConfigure(); });
                }
                return configureCommand;
            }
        }

        /// <summary>
        /// The current selection is passed in as well, so the dialog can also change which
        /// calculation is tracked. The marker settings are read from the chart, with each brush
        /// reduced to its Color.
        /// </summary>
        private void Configure()
        {
            var config = new ConfigureGuidanceTrackingViewModel(
                selectedGuidanceCalculation,
                GuidanceTrackingViewModel.TargetMarkerSize,
                GuidanceTrackingViewModel.TargetMarkerBrush.Color,
                GuidanceTrackingViewModel.ShowHistory,
                GuidanceTrackingViewModel.HistoryMarkerBrush.Color,
                GuidanceTrackingViewModel.HistoryMarkerSize,
                GuidanceTrackingViewModel.HistoryLength,
                GuidanceTrackingViewModel.ShowDetails);

            var result = DialogHelper.ShowDialog(config, null, 
                new System.Collections.Generic.Dictionary<string, object>
                {
                    { "ShowInTaskbar", false },
                    { "ResizeMode", ResizeMode.CanResize }
                });
            // ShowDialog gives a nullable bool; false or null, for example a cancelled or closed
            // dialog, leaves every setting as it was.
            if (result == true)
            {
                // Assigning through the property moves the Updated subscription to the newly
                // chosen calculation.
                SelectedGuidanceCalculation = config.SelectedGuidanceCalculation;
                GuidanceTrackingViewModel.TargetMarkerSize = config.Size;
                // The dialog returns colours, so new SolidColorBrush objects are built for both
                // markers.
                GuidanceTrackingViewModel.TargetMarkerBrush = new SolidColorBrush(config.Color);
                GuidanceTrackingViewModel.ShowHistory = config.ShowHistory;
                GuidanceTrackingViewModel.HistoryMarkerBrush = new SolidColorBrush(config.HistoryColor);
                GuidanceTrackingViewModel.HistoryMarkerSize = config.HistorySize;
                GuidanceTrackingViewModel.HistoryLength = config.HistoryLength;
                GuidanceTrackingViewModel.ShowDetails = config.ShowDetails;
            }
        }

        public bool CanConfigure()
        {
            return true;
        }

        /// <summary>
        /// Produces an element named by the caller that wraps a GuidanceTrackingSettings child. The
        /// GuidanceCalculationId attribute is added only when a calculation is selected, which is
        /// the case LoadState relies on to restore the selection.
        /// </summary>
        public override XElement SaveState(XName name)
        {
            var state = new XElement(name,
                GuidanceTrackingViewModel.ToXElement("GuidanceTrackingSettings"));

            if (selectedGuidanceCalculation != null)
            {
                state.Add(new XAttribute("GuidanceCalculationId", selectedGuidanceCalculation.Id));
            }

            return state;
        }

        public override void LoadState(XElement state)
        {
            if (state == null)
            {
                return;
            }

            // The explicit Guid? conversion gives null when the attribute is absent and throws
            // FormatException when its text is not a Guid.
            var calcId = (Guid?)state.Attribute("GuidanceCalculationId");
            if (calcId.HasValue)
            {
                // special case for tracking from a calculation
                var guidanceServices = IoC.GetAll<IGuidanceServiceEx>();

                // The loop does not stop at the first match, so if several services hold an item
                // with this id, the last one wins. If none does, the current selection stays
                // unchanged.
                foreach (var guidanceService in guidanceServices)
                {
                    var guidanceCalc = guidanceService.Items
                        .FirstOrDefault(s => s.Id == calcId.Value);
                    if (guidanceCalc != null)
                    {
                        SelectedGuidanceCalculation = guidanceCalc;
                    }
                }
            }

            // The chart settings are restored whether or not the calculation was found.
            GuidanceTrackingViewModel.FromXElement(state.Element("GuidanceTrackingSettings"));
        }
    }
}
