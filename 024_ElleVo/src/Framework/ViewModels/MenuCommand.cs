/*
 * Plain data holders pairing a menu header with a command and the parameter to pass to it; the
 * generic form types that parameter as T instead of string.
 */
using System.Windows.Input;

namespace ElleVo.Framework.ViewModels
{
    public class MenuCommand
    {
        public MenuCommand(string header, ICommand command, string commandParameter)
        {
            this.Header = header;
            this.Command = command;
            this.CommandParameter = commandParameter;
        }

        public string Header { get; set; }

        public ICommand Command { get; set; }

        public string CommandParameter { get; set; }
    }

    public class MenuCommand<T>
    {
        public MenuCommand(string header, ICommand command, T commandParameter)
        {
            this.Header = header;
            this.Command = command;
            this.CommandParameter = commandParameter;
        }

        public string Header { get; set; }

        public ICommand Command { get; set; }

        public T CommandParameter { get; set; }
    }
}
