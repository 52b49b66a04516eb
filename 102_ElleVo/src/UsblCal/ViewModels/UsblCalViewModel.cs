/*
 * Top-level screen for one USBL calibration, hosting an EditUsblCalDataViewModel child that is
 * activated and deactivated along with it. It subscribes to the calibration's Changed event and
 * reverts the child's pending edits whenever that event fires. Saving runs the child's async save
 * if it has changes, then notifies and persists the calibration.
 */
using System;
using System.Threading.Tasks;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using ElleVo.Waypoints;

namespace ElleVo.UsblCal.ViewModels
{
    public class UsblCalViewModel : AsyncSaveableScreen
    {
        #region Private Properties

        private UsblCalibration calibration;

        public UsblCalViewModel(UsblCalibration calculation, IWaypointService waypointService, DialogButtons buttons = DialogButtons.Cancel | DialogButtons.Apply ) : base(buttons)
        {
            Calculation = calculation;
            EditUsblCal = new EditUsblCalDataViewModel(calculation);
            // Ties the child's activation and deactivation to this screen's lifecycle.
            EditUsblCal.ActivateWith(this);
            EditUsblCal.DeactivateWith(this);
            RevertChanges();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Unsubscribes from the old calibration before subscribing to the new one, so only the
        /// current calibration drives OnChanged; assigning the same instance again does nothing,
        /// which avoids a double subscription.
        /// </summary>
        UsblCalibration Calculation
        {
            get => calibration;
            set
            {
                if (calibration != value)
                {
                    if (calibration != null)
                    {
                        calibration.Changed -= OnChanged;
                    }
                    calibration = value;
                    if ( calibration != null )
                    {
                        calibration.Changed += OnChanged;
                    }
                }
            }
        }

        public UsblCalibration Model => calibration;

        private void OnChanged( object sender, EventArgs e )
        {
            RevertChanges();
        }
        #endregion

        #region Public Properties

        string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        string description;
        public string Description
        {
            get => description;
            set
            {
                description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        #endregion

        public EditUsblCalDataViewModel EditUsblCal { get; set; }

        #region Save Changes

        public override async Task SaveChangesAsync()
        {
            // The child is saved first so that its edits are in the calibration before
            // NotifyChanged and SaveAsync run.
            if( EditUsblCal.HasChanges() )
            {
                await EditUsblCal.SaveChangesAsync();
            }
            calibration.NotifyChanged();
            await calibration.SaveAsync();
        }


        public override void SaveChanges()
        {
        }
        #endregion

        #region Has Changes / Can Save / Can Reset

        /// <summary>
        /// Only the child's state counts; edits to Name and Description here do not make this
        /// report true.
        /// </summary>
        public override bool HasChanges()
        {
            if( EditUsblCal.HasChanges())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The child is reverted only when it reports changes, so an unchanged child is left
        /// untouched.
        /// </summary>
        public override void RevertChanges()
        {
            if (EditUsblCal.HasChanges())
            {
                EditUsblCal.RevertChanges();
            }
        }

        #endregion

    }
}
