/*
 * Adds to ControlData a checked flag that notifies only on real changes. Nothing in this class
 * unchecks other items when one is checked.
 */
using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    public class RadioButtonToolData : ControlData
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
                    NotifyOfPropertyChange("IsChecked");
                }
            }
        }
    }
}
