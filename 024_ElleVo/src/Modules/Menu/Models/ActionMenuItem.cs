/*
 * A menu item that runs an Action with a parameter fixed at construction. It exposes the action as
 * a RelayCommand whose enabled state calls the stored predicate with that parameter.
 */
using System;
using ElleVo.Common.Commands;

namespace ElleVo.Modules.Menu.Models
{
    public class ActionMenuItem<T> : StandardMenuItem
    {
        /// <summary>
        /// Without a predicate the item is always enabled, whatever the parameter.
        /// </summary>
        private readonly Func<T, bool> canExecute = (T e) => true;
        private readonly Action<T>     execute;
        private T parameter;

        public ActionMenuItem(string header) : base(header)
        {
        }

        public ActionMenuItem(string header, Action<T> execute, T parameter) : base(header)
        {
            this.execute = execute;
            this.parameter = parameter;
        }

        public ActionMenuItem(string header, Action<T> execute, Func<T, bool> canExecute, T parameter) : base(header)
        {
            this.execute = execute;
            this.canExecute = canExecute;
            this.parameter = parameter;
        }

        public void Execute()
        {
            // Without an action the command stays enabled but does nothing.
            execute?.Invoke(parameter);
        }

        public override bool CanExecute => canExecute(parameter);

        private RelayCommand command;

        public RelayCommand Command 
            => command ??(command = new RelayCommand(param => Execute(), param => CanExecute));
    }
}
