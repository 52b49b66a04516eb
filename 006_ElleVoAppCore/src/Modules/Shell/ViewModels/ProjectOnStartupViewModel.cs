/*
 * Offers a choice shown when no project is loaded: the Open command closes the screen with true
 * and the New command closes it with false, so the caller learns which was chosen from that close
 * result. Each command is created once on first access and is always enabled.
 */
using ElleVo.Common.Commands;
using System.Windows.Input;
using Caliburn.Micro;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
    public class ProjectOnStartupViewModel : Screen
    {
        public ProjectOnStartupViewModel()
        {
            DisplayName = "No Project Loaded";
        }

        #region OpenCommand

        private RelayCommand openCommand;
        public ICommand OpenCommand
        {
            get
            {
                return openCommand ?? (openCommand = new RelayCommand(
                    param => { Open(); },
                    param => { return CanOpen(); }
                ));
            }
        }

        private void Open()
        {
            // True tells the caller to open an existing project.
            TryClose(true);
        }


        public bool CanOpen()
        {
            return true;
        }
        #endregion

        #region NewCommand

        private RelayCommand newCommand;
        public ICommand NewCommand
        {
            get
            {
                return newCommand ?? (newCommand = new RelayCommand(
                    param => { New(); },
                    param => { return CanNew(); }
                ));
            }
        }

        private void New()
        {
            // False tells the caller to create a new project.
            TryClose(false);
        }


        public bool CanNew()
        {
            return true;
        }
        #endregion

    }
}
