/*
 * Read-only results screen shown after a calibration. It displays the selected beacon and the
 * calibration parameters, and it reports no changes, so there is never anything to save or revert.
 */
using ElleVo.Framework;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public class CalibrationCompletedViewModel : SaveableScreen
    {
        public CalibrationCompletedViewModel(UsblCalibration cal) : base(DialogButtons.OkCancelApply)
        {
            DisplayName = "Calibration Results";

            BeaconInfoVM = new BeaconInfoViewModel(cal.SelectedBeacon, cal);
            // The parameters are shown read-only and without the reset button.
            ParametersVM = new ParametersViewModel(cal, DialogButtons.None) {ShowResetButton = false, IsReadOnly = true}; 
        }

        /// <summary>
        /// IsCal is always the inverse of IsBoxin; setting IsBoxin raises no notification for
        /// either.
        /// </summary>
        public bool IsBoxin { get; set; }

        public bool IsCal => !IsBoxin;
        

        public BeaconInfoViewModel BeaconInfoVM { get; set; }

        public ParametersViewModel ParametersVM { get; set; }

        #region Implementation of IScreen

        public override bool HasChanges() => false;

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }

        #endregion
    }
}
