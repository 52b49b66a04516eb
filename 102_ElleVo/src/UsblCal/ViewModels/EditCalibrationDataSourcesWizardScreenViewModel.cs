/*
 * Wizard page that hosts an editor for the calibration's data sources. While attached to the
 * parent wizard, it listens to the ArrivingAtPageForward event and builds a fresh
 * EditCalibrationDataSourcesViewModel from spec and availableData each time that event fires.
 * Reaching the page by moving forward therefore starts from the current state, and Save applies
 * that editor's changes.
 */
using System.Windows;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
    public class EditCalibrationDataSourcesWizardScreenViewModel : WizardScreen
    {
        private UsblCalControlConfig spec;

        private AvailableUsblCalData availableData;

        public EditCalibrationDataSourcesWizardScreenViewModel(UsblCalControlConfig spec,
            AvailableUsblCalData availableData)
        {
            this.spec = spec;
            this.availableData = availableData;
            DisplayName = "Usbl Calibration Data Sources";
        }

        /// <summary>
        /// Parent must implement IWizardWindow, because the result of the cast is used without a
        /// check.
        /// </summary>
        protected override void OnActivate()
        {
            (Parent as IWizardWindow).ArrivingAtPageForward += OnArrivingAtPage;

            base.OnActivate();
        }


        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // The handler stays attached across a deactivation that is not a close.
            if (close)
            {
                (Parent as IWizardWindow).ArrivingAtPageForward -= OnArrivingAtPage;
            }
        }
        private void OnArrivingAtPage(object sender, IWizardScreen e)
        {
            // Runs for whichever page e names, since e is not checked, and any unsaved edits in
            // the previous editor are dropped.
            this.EditCalibrationDataSourcesViewModel = new EditCalibrationDataSourcesViewModel(spec, availableData, DialogButtons.None);
        }

        private EditCalibrationDataSourcesViewModel editCalibrationDataSourcesViewModel;
        public EditCalibrationDataSourcesViewModel EditCalibrationDataSourcesViewModel
        {
            get => editCalibrationDataSourcesViewModel;
            set
            {
                // Skips the notification when the same instance is assigned again.
                if (Equals(value, editCalibrationDataSourcesViewModel))
                {
                    return;
                }
                editCalibrationDataSourcesViewModel = value;
                NotifyOfPropertyChange();
            }
        }

        #region Implementation of IWizardScreen
        
        public override void Save()
        {
            // Does nothing if the event never fired and no editor exists yet.
            EditCalibrationDataSourcesViewModel?.SaveChanges();
        }
        #endregion
    }
}
