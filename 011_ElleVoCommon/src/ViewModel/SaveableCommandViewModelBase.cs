/*
 * Adds bindable Save, Cancel and Close commands to the saveable base; each is a RelayCommand
 * created on first read and then cached, so every binding gets the same instance.
 */
using ElleVo.Common.Commands;
using System.Windows.Input;

namespace ElleVo.Common.ViewModel
{
    public abstract class SaveableCommandViewModelBase : SaveableViewModelBase
    {
        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    // Save and Cancel share the CanSave gate, so when saving is disabled,
                    // reverting is too; Cancel runs Revert.
                    saveCommand = new RelayCommand(
                        param => Save(),
                        param => CanSave);
                }
                return saveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(
                        param => Revert(),
                        param => CanSave);
                }
                return cancelCommand;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(
                        param => Close(),
                        param => CanClose);
                }
                return closeCommand;
            }
        }

        protected abstract void Close();

        private RelayCommand saveCommand,
            cancelCommand,
            closeCommand;

        /// <summary>
        /// Defaults to true; a subclass overrides it to disable CloseCommand.
        /// </summary>
        protected virtual bool CanClose
        {
            get
            {
                return true;
            }
        }
    }
}
