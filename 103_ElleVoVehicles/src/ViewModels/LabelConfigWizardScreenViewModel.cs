/*
 * Puts the label configuration page into a wizard as a step without dialog buttons, and its Save
 * writes the label attributes to the vehicle through that page.
 */
using System.ComponentModel;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Framework;

namespace ElleVo.Vehicles.ViewModels
{
    public class LabelConfigWizardScreenViewModel : WizardScreen
    {
        public LabelConfigWizardScreenViewModel(Vehicle vehicle)  
        {
            this.DisplayName = "Label Config";
            VM = new LabelConfigViewModel(vehicle, DialogButtons.None);
        }

        public LabelConfigViewModel VM { get; set; }

        public override void Save()
        {
            VM.SaveChanges();
        }
    }
}
