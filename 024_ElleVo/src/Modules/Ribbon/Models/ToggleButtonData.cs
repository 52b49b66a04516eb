/*
 * A toggle control model with a checked flag and an overridable hook that runs when the flag
 * changes.
 */
using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    public class ToggleButtonData : ControlData
    {
        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    // The hook runs after the field is updated but before the notification is
                    // raised. Subclasses therefore see the new value and can act before bindings
                    // hear of it.
                    HandleIsChecked(isChecked);
                    NotifyOfPropertyChange("IsChecked");
                }
            }
        }

        protected virtual void HandleIsChecked(bool isChecked)
        {

        }
    }
}
