/*
 * Dialog with OK and Cancel for editing a custom arguments string. Value starts as the given
 * input, and the save and revert hooks do nothing, so the caller reads Value afterwards.
 */
using Caliburn.Micro;
using ElleVo.Framework;

namespace ElleVo.DataArchive.ViewModels
{
    class ModifyCustomArgsViewModel : SaveableScreen
    {
        public ModifyCustomArgsViewModel(string inputArgs) : base(DialogButtons.OkCancel)
        {
            DisplayName = "Custom Args";
            Value = inputArgs;
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                if (value == _value)
                    return;
                _value = value;
                NotifyOfPropertyChange("Value");
            }
        }

        /// <summary>
        /// Always reports changes, whatever Value holds.
        /// </summary>
        public override bool HasChanges()
        {
            return true;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }


    }
}
