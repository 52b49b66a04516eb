/*
 * Hosts a right-docked offline gauge that shows how far a selected point-to-route guidance
 * calculation is from its route. Selecting a calculation subscribes to its Updated event, and each
 * update writes either the true or the plain off-segment distance into the display view model. The
 * configure command opens a settings dialog seeded with the current calculation, brushes, maximum
 * and true-distance flag, and copies them back only when the dialog returns true. SaveState and
 * LoadState persist the display settings and the selected calculation's Id; on load, the Id is
 * looked up again in the registered guidance services.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Maps;
using System.Windows.Input;
using ElleVo.Framework.Services;
using ElleVo.NavViewCore;
using Caliburn.Micro;
using ElleVo.NavViewCore.Reports;
using ElleVo.Modules.Menu.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Extensions;
using ElleVo.Guidance.LocalizedResources;
using ElleVo.Common.Units;

#endregion

namespace ElleVo.Guidance.ViewModels
{

    [Export(typeof(OfflineDisplayToolViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OfflineDisplayToolViewModel : Tool
    {

        #region Constructors

        public OfflineDisplayToolViewModel()
        {
            DisplayName = Strings.OffLine;

            OfflineDisplayViewModel = new OfflineDisplayViewModel();
        }

        #endregion

        #region Fields

        private GuidanceCalculation selectedGuidanceCalculation;
        #endregion

        #region Properties

        public GuidanceCalculation SelectedGuidanceCalculation
        {
            get { return selectedGuidanceCalculation; }
            set
            {
                // Assigning the same calculation again does nothing, so its handler is never
                // attached twice.
                if (selectedGuidanceCalculation != value)
                {
                    if (selectedGuidanceCalculation != null)
                    {
                        // The handler is detached from the old calculation before the switch, so
                        // updates from it stop reaching this gauge.
                        selectedGuidanceCalculation.Updated -= GuidanceCalculationUpdated;
                    }

                    selectedGuidanceCalculation = value;
                    if (selectedGuidanceCalculation != null)
                    {
                        selectedGuidanceCalculation.Updated += GuidanceCalculationUpdated;
                        // Setting null detaches the handler but leaves the last title unchanged.
                        DisplayName = selectedGuidanceCalculation.Name + " " + Strings.OffLine;
                    }
                }
            }
        }

        public override PaneLocation PreferredLocation => PaneLocation.Right;

        public OfflineDisplayViewModel OfflineDisplayViewModel { get; set; }

        #endregion

        #region Methods

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Clearing the selection on close detaches the Updated handler, so the
                // calculation's event no longer references this tool.
                SelectedGuidanceCalculation = null;
            }

            base.OnDeactivate(close);
        }

        #region SaveChartCommand

        private RelayCommand saveChartCommand;
        public ICommand SaveChartCommand => saveChartCommand ?? (saveChartCommand = new RelayCommand(
            param => SaveChart(),
            param => CanSaveChart()));

        void SaveChart()
        {
        }

        public bool CanSaveChart() => true;

        #endregion

        #region ConfigureCommand

        private RelayCommand configureCommand;
        public ICommand ConfigureCommand => configureCommand ?? (configureCommand = new RelayCommand(
            param => Configure(),
            param => CanConfigure()));

        private void Configure()
        {
            //
            //ConfigureViewModel
            //

            var configureViewModel = new ConfigureOfflineDisplayToolViewModel(SelectedGuidanceCalculation, OfflineDisplayViewModel.OfflineGaugeBrushSelector, OfflineDisplayViewModel.MaxValue)
            {
                DisplayTrueDistance = OfflineDisplayViewModel.DisplayTrueDistance
            };


            //
            //ShowDialog
            //

            var results = DialogHelper.ShowDialog(configureViewModel, settings: new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.CanResize },
            });

            // Only a true result applies the dialog; false or null leaves the gauge as it was.
            if (results == true)
            {
                SelectedGuidanceCalculation = configureViewModel.SelectedGuidanceCalculation;
                // The gauge's brushes are replaced as a whole by the dialog's copies, which are
                // then held by the gauge's selector.
                OfflineDisplayViewModel.OfflineGaugeBrushSelector.ClearBrushes();
                foreach (var rangeBrush in configureViewModel.RangeBrushSelector.RangeBrushes)
                {
                    OfflineDisplayViewModel.OfflineGaugeBrushSelector.AddBrush(rangeBrush);
                }
                OfflineDisplayViewModel.MaxValue = configureViewModel.MaxValue;
                OfflineDisplayViewModel.DisplayTrueDistance = configureViewModel.DisplayTrueDistance;
            }
        }

        public bool CanConfigure() => true;

        #endregion

        private void GuidanceCalculationUpdated(object sender, EventArgs e)
        {
            // Updates from any other sender type are ignored.
            if (!(sender is PointToRouteGuidance item))
                return;

            // A null anywhere along the chosen tracking chain yields Length.Invalid instead of
            // leaving the previous value in place.
            OfflineDisplayViewModel.Offline = (OfflineDisplayViewModel.DisplayTrueDistance ? item.PointToRouteTracking?.SegmentTrackingData?.TrueTrackingData?.OffSegmentDistance : item.PointToRouteTracking?.SegmentTrackingData?.OffSegmentDistance) ?? Length.Invalid;
        }

        private void GuidanceCalculationConfigChanged(object sender, EventArgs e)
        {
        }

        public override XElement SaveState(XName name)
        {
            // The display settings always go into an OfflineDisplaySettings child; the Id
            // attribute is added only when a calculation is selected.
            var toRet = new XElement(name, OfflineDisplayViewModel.ToXElement("OfflineDisplaySettings"));

            if (selectedGuidanceCalculation != null)
            {
                toRet.Add(new XAttribute("GuidanceCalculationId", selectedGuidanceCalculation.Id));
            }

            return toRet;
        }


        public override void LoadState(XElement state)
        {
            if (state == null) return;

            // A missing attribute casts to null, so no calculation is looked up.
            var calcId = (Guid?)state.Attribute("GuidanceCalculationId");

            if (calcId != null)
            {

                var guidanceServices = IoC.GetAll<IGuidanceServiceEx>();

                // Every service is searched, and if the Id occurs in more than one, the last match
                // is the one kept.
                foreach (var guidanceService in guidanceServices)
                {
                    var gc = guidanceService.Items.FirstOrDefault(s => s.Id == calcId);
                    if (gc != null)
                    {
                        SelectedGuidanceCalculation = gc;
                    }
                }
            }
            // Display settings are restored even when no calculation was found.
            OfflineDisplayViewModel.FromXElement(state.Element("OfflineDisplaySettings"));
        }

        #endregion
    }
}
