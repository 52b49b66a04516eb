/*
 * A menu item whose action receives its current checked state. Execute passes IsChecked to the
 * supplied function and returns the Caliburn.Micro results it yields, or an empty sequence when no
 * function was given.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;

namespace ElleVo.Modules.Menu.Models
{
    public class CheckableMenuItem:StandardMenuItem
    {
        public CheckableMenuItem(string text) : base(text)
        {
        }

        public CheckableMenuItem(string text, Func<bool, IEnumerable<IResult>> execute) : base(text)
        {
            this._execute = execute;
        }

        public CheckableMenuItem(string text, Func<bool, IEnumerable<IResult>> execute, Func<bool> canExecute) : base(text, canExecute)
        {
            this._execute = execute;
        }
        private readonly Func<bool, IEnumerable<IResult>> _execute;
        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set {
                // No equality check is made, so every assignment raises a change notification,
                // even one that repeats the current value.
                isChecked=value;
                NotifyOfPropertyChange(() => this.IsChecked);
            }
        }

        public IEnumerable<IResult> Execute()
        {
            return _execute == null ? new IResult[] { } : _execute(IsChecked);
        }
    }
}
