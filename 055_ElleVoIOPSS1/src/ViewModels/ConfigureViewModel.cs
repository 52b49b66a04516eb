/*
 * Backs the PSS1 configuration dialog. Its OK command saves the device and then sets DialogResult
 * to true.
 */
#region Using Directives



using System.Windows.Input;

using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;

#endregion

namespace ElleVo.IO.PSS1.ViewModels
{
    #region ConfigureViewModel

    public class ConfigureViewModel : ViewModelBase
    {
        #region Construction

        public ConfigureViewModel(PSS1 pss1)
        {
            this.pss1 = pss1;
        }

        #endregion

        #region Commands

        #region OkCommand

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // The command is created on first read and then reused. Its can-execute test
                    // always returns true, so OK is always enabled.
                    okCommand = new RelayCommand(param => OnOk(),
                                                 param => true);
                }
                return okCommand;
            }
        }


        void OnOk()
        {
            // The save runs before DialogResult is set, so the settings are saved before the
            // dialog result is reported.
            pss1.Save();
            DialogResult = true;
        }

        #endregion

        #endregion

        private readonly PSS1 pss1;

        private RelayCommand okCommand;

    }
    #endregion
}
