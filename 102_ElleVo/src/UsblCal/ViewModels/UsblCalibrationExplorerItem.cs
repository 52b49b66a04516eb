/*
 * Shows a calibration as an explorer entry with an anchor icon, and the factory passed to the base
 * builds a UsblCalViewModel for it. The entry's display name follows the calibration's name
 * through its Changed event.
 */
using ElleVo.Common.Commands;
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.UsblCal.Models;
using ElleVo.Waypoints;
using System;
using System.ComponentModel;

namespace ElleVo.UsblCal.ViewModels
{
    class UsblCalibrationExplorerItem : ExplorerItem
    {
        private UsblCalibration usblCalibration;
        /// <summary>
        /// The factory captures the constructor argument, so a later change to UsblCalibration does
        /// not change which calibration it opens.
        /// </summary>
        public UsblCalibrationExplorerItem(UsblCalibration usblCalibration, IWaypointService waypointService) : base(usblCalibration.Name, () => new UsblCalViewModel(usblCalibration, waypointService))
        {
            this.UsblCalibration = usblCalibration;
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.Anchor);
        }

        public UsblCalibration UsblCalibration
        {
            get { return usblCalibration; }
            set
            {
                // The Changed handler moves from the old calibration to the new one. Assigning the
                // same instance again does nothing, so no second subscription is added.
                if(usblCalibration != value)
                {
                    if(usblCalibration != null)
                    {
                        usblCalibration.Changed -= OnUsblCalibrationChanged;
                    }
                    usblCalibration = value;
                    if(usblCalibration != null)
                    {
                        usblCalibration.Changed += OnUsblCalibrationChanged;
                    }
                }
            }
        }

        private void OnUsblCalibrationChanged (object sender, EventArgs e)
        {
            // The name is copied only when it differs, so an unrelated change raises no
            // DisplayName update.
            if (sender is UsblCalibration && DisplayName != (sender as UsblCalibration).Name)
            {
                DisplayName = (sender as UsblCalibration).Name;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Setting null removes the Changed handler from the calibration.
            this.UsblCalibration = null;
        }
    }
}
