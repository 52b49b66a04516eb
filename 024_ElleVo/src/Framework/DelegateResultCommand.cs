using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.Commands;

namespace ElleVo.Framework
{
    /// <summary>
    /// Represents a command that uses a coroutine to allow the user to signal
    /// the command should start an asynchronous operation. The user's coroutine is started 
    /// using the Execute method.
    /// </summary>
    public class DelegateResultCommand : DelegateCommand
    {
        /// <summary>
        /// Initalizes a new instance of <see cref="DelegateResultCommand"/>
        /// </summary>
        /// <param name="coroutine">The coroutine to execute.</param>
        /// <param name="canExecuteMethod">A method that determines if the command is executable.</param>
        public DelegateResultCommand(Func<IEnumerable<IResult>> coroutine, Func<bool> canExecuteMethod = null)
            : base(() =>
            {
                // The coroutine is invoked on every Execute, so each run gets a fresh enumerator,
                // and Caliburn steps through its IResult items. A coroutine that returns null
                // throws at GetEnumerator.
                var enumerator = coroutine().GetEnumerator();
                if (enumerator != null)
                    Coroutine.BeginExecute(enumerator);
            }, canExecuteMethod)
        { }
    }
    /// <summary>
    /// Parameterised variant: the command parameter is passed to both the coroutine and
    /// canExecuteMethod.
    /// </summary>
    public class DelegateResultCommand<T> : DelegateCommand<T>
    {
        /// <summary>
        /// Initalizes a new instance of <see cref="DelegateResultCommand{T}"/>
        /// </summary>
        /// <param name="coroutine">The coroutine to execute.</param>
        /// <param name="canExecuteMethod">A method that determines if the command is executable.</param>
        public DelegateResultCommand(Func<T, IEnumerable<IResult>> coroutine, Func<T, bool> canExecuteMethod = null)
            : base(param =>
            {
                // Each Execute builds a new sequence from the current parameter.
                var enumerator = coroutine(param).GetEnumerator();
                if (enumerator != null)
                    Coroutine.BeginExecute(enumerator);
            }, canExecuteMethod)
        { }
    }
}
