using ElleVo.Common.Commands;
using System;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// This class derives from Microsoft's menu item so that we can implement our own logic to handle the Command events.
/// We will plug our own Relay command into the inherited Command dependency property defined in the MenuItem
/// class.
/// </summary>
namespace ElleVo.Maps3D.Tools
{
    public class CommandMenuItem : MenuItem
    {

        private RelayCommand executeCommand;
        private readonly Action<object> _execute;
        private readonly Func<bool> _canExecute;

        public CommandMenuItem(string header, Action<object> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
            Header = header;
            // Binding the command here lets WPF enable or disable the item from CanExecute.
            Command = ExecuteCommand;
        }

        public ICommand ExecuteCommand
        {
            get
            {
                // Created once, on first access; the parameter reaches Execute but CanExecute
                // ignores it.
                if (executeCommand == null)
                {
                    executeCommand = new RelayCommand(param => Execute(param),
                        param => CanExecute());
                }
                return executeCommand;
            }
        }

        public void Execute(object o)
        {
            // A null action makes the item do nothing when clicked.
            if (_execute != null)
            {
                _execute(o);
            }
        }

        public bool CanExecute()
        {
            // A null predicate leaves the item always enabled.
            if (_canExecute == null)
            {
                return true;
            }

            return _canExecute();
        }
    }
}
