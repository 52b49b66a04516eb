/*
 * Exposes one process-wide GeodesyModel as IGeodesy and re-raises its change events as static
 * events. SetModel moves the four subscriptions from the old model to the new one, then announces
 * the switch by raising the geodetics, vertical CRS and general change events. Every notifier
 * copies the handler list and returns early when there are no subscribers. Otherwise it schedules
 * the call on the WPF application dispatcher, passing the current model as sender.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics
{

    public static class Geodesy
    {
        /// <summary>
        /// Stays null until SetModel is first called, so Instance returns null before then.
        /// </summary>
        private static GeodesyModel _model;

        /// <summary>
        /// Return a static instance for projection computations.
        /// </summary>
        public static IGeodesy Instance { get { return _model; } }

        /// <summary>
        /// Setting the same model again does nothing; setting null unsubscribes and reports a null
        /// working and vertical CRS.
        /// </summary>
        internal static void SetModel(GeodesyModel model)
        {
            if (_model != model)
            {
                // Unsubscribing first keeps a replaced model from still raising these static
                // events.
                if (_model != null)
                {
                    _model.Changed -= NotifyChanged;
                    _model.WorkingGeodeticsChanged -= NotifyWorkingGeodeticsChanged;
                    _model.WorkingVerticalCrsChanged -= NotifyWorkingVerticalCrsChanged;
                    _model.ProjectCenterChanged -= NotifyProjectCenterChanged;
                }

                _model = model;
                if (_model != null)
                {
                    _model.Changed += NotifyChanged;
                    _model.WorkingGeodeticsChanged += NotifyWorkingGeodeticsChanged;
                    _model.WorkingVerticalCrsChanged += NotifyWorkingVerticalCrsChanged;
                    _model.ProjectCenterChanged += NotifyProjectCenterChanged;
                }
                // Raises all notifications once so subscribers refresh for the new model.
                // ProjectCenterChanged is not raised here. A null model is reported with null
                // values.
                NotifyWorkingGeodeticsChanged(_model, new EventArgs<IProjectedCrs>(_model != null ? _model.Working : null));
                NotifyWorkingVerticalCrsChanged(_model, new EventArgs<IVerticalCrs>(_model != null ? _model.VerticalCrs : null));
                NotifyChanged(_model, EventArgs.Empty);
            }
        }


        public static event EventHandler Changed;

        private static void NotifyChanged(object sender, EventArgs e)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            var evnt = Changed;

            if (evnt == null)
                return;

            try
            {
                // The lambda reads _model when it runs, so if the model is replaced before
                // dispatch, handlers see the newer model; the original sender is not passed on.
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        evnt(_model, e);
                    });
            }
            catch (Exception ex)
            {
                // If Application.Current is null, as outside a WPF application, the resulting
                // exception is traced here instead of reaching the model.
                System.Diagnostics.Trace.WriteLine(string.Format("Changed exception. {0}", ex.Message));
            }
        }

        public static event EventHandler<EventArgs<IProjectedCrs>> WorkingGeodeticsChanged;
        /// <summary>
        /// Uses the same dispatch pattern as NotifyChanged, carrying the working projected CRS.
        /// </summary>
        private static void NotifyWorkingGeodeticsChanged(object sender, EventArgs<IProjectedCrs> e)
        {
            var evnt = WorkingGeodeticsChanged;
            if (evnt == null)
                return;

            try
            {
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        evnt(_model, e);
                    });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("WorkingGeodeticsChanged exception. {0}", ex.Message));
            }
        }


        public static event EventHandler<EventArgs<IVerticalCrs>> WorkingVerticalCrsChanged;
        /// <summary>
        /// Uses the same dispatch pattern, carrying the vertical CRS.
        /// </summary>
        private static void NotifyWorkingVerticalCrsChanged(object sender, EventArgs<IVerticalCrs> e)
        {
            var evnt = WorkingVerticalCrsChanged;
            if (evnt == null)
                return;

            try
            {
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        evnt(_model, e);
                    });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("WorkingVerticalCrsChanged exception. {0}", ex.Message));
            }
        }


        public static event EventHandler<EventArgs<Geographic2D>> ProjectCenterChanged;
        /// <summary>
        /// Uses the same dispatch pattern; SetModel does not raise this one when the model changes.
        /// </summary>
        private static void NotifyProjectCenterChanged(object sender, EventArgs<Geographic2D> e)
        {
            var evnt = ProjectCenterChanged;
            if (evnt == null)
                return;

            try
            {
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    evnt(_model, e);
                });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("ProjectCenterChanged exception. {0}", ex.Message));
            }
        }
    }
}
