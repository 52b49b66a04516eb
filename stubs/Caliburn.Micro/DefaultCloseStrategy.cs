// Stand-in for Caliburn.Micro 3.x: DefaultCloseStrategy<T>, asks each IGuardClose item in turn whether it may close.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>
    /// Used to gather the results from multiple child elements which may or may not prevent closing.
    /// </summary>
    public class DefaultCloseStrategy<T> : ICloseStrategy<T>
    {
        private readonly bool closeConductedItemsWhenConductorCannotClose;

        /// <summary>Creates an instance of the class.</summary>
        /// <param name="closeConductedItemsWhenConductorCannotClose">Indicates that even if all conducted items are not closable, those that are should be closed.</param>
        public DefaultCloseStrategy(bool closeConductedItemsWhenConductorCannotClose = false)
        {
            this.closeConductedItemsWhenConductorCannotClose = closeConductedItemsWhenConductorCannotClose;
        }

        /// <summary>Executes the strategy.</summary>
        public void Execute(IEnumerable<T> toClose, Action<bool, IEnumerable<T>> callback)
        {
            Evaluate(new EvaluationState(), toClose.GetEnumerator(), callback);
        }

        private void Evaluate(EvaluationState state, IEnumerator<T> enumerator, Action<bool, IEnumerable<T>> callback)
        {
            var guardPending = false;
            do
            {
                if (!enumerator.MoveNext())
                {
                    enumerator.Dispose();
                    callback(state.FinalResult, closeConductedItemsWhenConductorCannotClose ? state.Closable : new List<T>());
                    break;
                }

                var current = enumerator.Current;
                if (current is IGuardClose guard)
                {
                    guardPending = true;
                    guard.CanClose(canClose =>
                    {
                        guardPending = false;
                        if (canClose)
                        {
                            state.Closable.Add(current);
                        }

                        state.FinalResult = state.FinalResult && canClose;

                        // The guard answered after this loop stopped waiting: carry on from here.
                        if (state.GuardMustCallEvaluate)
                        {
                            state.GuardMustCallEvaluate = false;
                            Evaluate(state, enumerator, callback);
                        }
                    });
                    state.GuardMustCallEvaluate = state.GuardMustCallEvaluate || guardPending;
                }
                else
                {
                    state.Closable.Add(current);
                }
            }
            while (!guardPending);
        }

        private class EvaluationState
        {
            public bool FinalResult = true;
            public bool GuardMustCallEvaluate;
            public readonly List<T> Closable = new List<T>();
        }
    }
}
