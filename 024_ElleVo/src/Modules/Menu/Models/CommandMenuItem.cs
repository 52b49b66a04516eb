/*
 * Wraps a WPF ICommand as a menu item. The base enablement check asks the command's CanExecute
 * with the stored parameter, and Execute runs the command only when it allows it at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;

namespace ElleVo.Modules.Menu.Models
{
    public class CommandMenuItem : StandardMenuItem
    {
        public CommandMenuItem(string header, ICommand command, object commandParameter = null) : base(header, () => command.CanExecute(commandParameter))
        {
            this.command = command;
            this.CommandParameter = commandParameter;
        }
       
        private ICommand command;

        public void Execute()
        {
            // CanExecute is asked again at click time, so a command that has become unavailable
            // since the menu last checked it is not run.
            if (this.command != null && this.command.CanExecute(this.CommandParameter))
            {
                this.command.Execute(this.CommandParameter);
            }
        }

        public ICommand Command
        {
            get { return this.command; }
        }

        public object CommandParameter { get; }
    }
}
