// Stand-in for Caliburn.Micro 3.x: WindowConductor, ties a view model's lifecycle to its window (activate on show, ask to close, deactivate on close).
using System;
using System.ComponentModel;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Activates the model when its window is created, asks an <see cref="IGuardClose"/> model
    /// whether the window may close, closes the model with the window and the window with the model.
    /// </summary>
    internal class WindowConductor
    {
        private readonly Window view;
        private readonly object model;
        private bool deactivatingFromView;
        private bool deactivateFromViewModel;
        private bool actuallyClosing;

        public WindowConductor(object model, Window view)
        {
            this.model = model;
            this.view = view;

            if (model is IActivate activatable)
            {
                activatable.Activate();
            }

            if (model is IDeactivate deactivatable)
            {
                view.Closed += Closed;
                deactivatable.Deactivated += Deactivated;
            }

            if (model is IGuardClose)
            {
                view.Closing += Closing;
            }
        }

        private void Closed(object sender, EventArgs e)
        {
            view.Closed -= Closed;
            view.Closing -= Closing;

            if (deactivateFromViewModel)
            {
                return;
            }

            var deactivatable = (IDeactivate)model;

            deactivatingFromView = true;
            deactivatable.Deactivate(true);
            deactivatingFromView = false;
        }

        private void Deactivated(object sender, DeactivationEventArgs e)
        {
            if (!e.WasClosed)
            {
                return;
            }

            ((IDeactivate)model).Deactivated -= Deactivated;

            if (deactivatingFromView)
            {
                return;
            }

            deactivateFromViewModel = true;
            actuallyClosing = true;
            view.Close();
            actuallyClosing = false;
            deactivateFromViewModel = false;
        }

        private void Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel)
            {
                return;
            }

            var guard = (IGuardClose)model;

            if (actuallyClosing)
            {
                actuallyClosing = false;
                return;
            }

            bool runningAsync = false, shouldEnd = false;

            guard.CanClose(canClose =>
            {
                Execute.OnUIThread(() =>
                {
                    if (runningAsync && canClose)
                    {
                        actuallyClosing = true;
                        view.Close();
                    }
                    else
                    {
                        e.Cancel = !canClose;
                    }

                    shouldEnd = true;
                });
            });

            if (shouldEnd)
            {
                return;
            }

            runningAsync = e.Cancel = true;
        }
    }
}
