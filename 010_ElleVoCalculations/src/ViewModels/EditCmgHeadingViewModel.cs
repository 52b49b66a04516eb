/*
 * Wraps a CmgHeading for an edit screen and meets the saveable view-model contract without storing
 * anything: Save is empty and CanSave is fixed at false, so an edit never reaches a stored
 * heading.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.ViewModel;

namespace ElleVo.Calculations.ViewModels
{
    public class EditCmgHeadingViewModel : SaveableViewModelBase
    {
        private CmgHeading cmgHeading;
        public EditCmgHeadingViewModel(CmgHeading cmgHeading)
        {
            CmgHeading = cmgHeading;
        }
        public CmgHeading CmgHeading
        {
            get { return cmgHeading; }
            // Only this class and its subclasses can replace the heading, and replacing it raises
            // no property-change notification.
            protected set
            {
                if (value != cmgHeading)
                {
                    cmgHeading = value;
                }
            }
        }
        public override void Save()
        {
        }
        public override bool CanSave => false;
        public override void Revert()
        {
            CmgHeading = cmgHeading;
        }
    }
}
