/*
 * A menu item whose action is a function yielding Caliburn.Micro results. Execute returns that
 * sequence, or an empty one when no function was given. The Command property wraps Execute and the
 * base CanExecute in a DelegateResultCommand, creating it on first read and reusing it afterwards.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Framework;

namespace ElleVo.Modules.Menu.Models
{
    public class MenuItem : StandardMenuItem
    {
        private readonly Func<IEnumerable<IResult>> execute;
        public MenuItem(string header):base(header)
        {
        }

        public MenuItem(string header, Func<IEnumerable<IResult>> execute)
            : base(header)
        {
            this.execute = execute;
        }

        public MenuItem(string header, Func<IEnumerable<IResult>> execute, Func<bool> canExecute)
            : base(header, canExecute)
        {
            this.execute = execute;
        }
        
        private Framework.DelegateResultCommand command;

        public IEnumerable<IResult> Execute()
        {
            return execute == null ? new IResult[] { } : execute();
        }

        public DelegateResultCommand Command
        {
            get
            {
                if (this.command == null)
                {
                    // The lambda reads CanExecute each time it is invoked, so the cached command
                    // sees later changes in the base class's enablement state.
                    this.command = new DelegateResultCommand(Execute, () => CanExecute);
                }

                return this.command;
            }
        }
    }
}
