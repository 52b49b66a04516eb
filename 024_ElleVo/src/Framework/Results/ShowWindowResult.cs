/*
 * Coroutine results for windows. One is a modal dialog for any view model, using shared default
 * settings when none are given. The other is a non-modal window whose result completes only once
 * the window is closed. That window is resolved from the IoC container or a given instance, passed
 * to OnInstanceResolved, and hooked for deactivation before the window manager shows it.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Framework.Results
{
    public static class ShowDialogResult
    {
        /// <summary>
        /// Shared by every ShowDialogResult created without settings. Caliburn.Micro's window
        /// manager applies each key to the window property of that name, so the dialog stays off
        /// the taskbar, sizes to its content and is owned by the main window. The owner is read
        /// once, when this class is first used.
        /// </summary>
        public static Dictionary<string, object> DefaultSettings = new Dictionary<string, object>()
        {
            { "ShowInTaskbar", false},
            { "Owner", System.Windows.Application.Current.MainWindow },
            { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight }
        };
    }

    public class ShowDialogResult<T> : IResult where T : class
    {
        private readonly T _dialog;
        private readonly object _context;
        private readonly IDictionary<string, object> _settings;

        public event EventHandler<ResultCompletionEventArgs> Completed;

        [Import]
        public IWindowManager WindowManager { get; set; }

        public ShowDialogResult(T dialog, object context = null, IDictionary<string, object> settings = null)
        {
            _dialog = dialog;
            _context = context;
            _settings = settings ?? ShowDialogResult.DefaultSettings;
        }

        public void Execute(CoroutineExecutionContext context)
        {
            var r = WindowManager.ShowDialog(_dialog, _context, _settings);
            Completed?.Invoke(this, new ResultCompletionEventArgs { WasCancelled = !r.GetValueOrDefault(false) });
        }
    }

    public class ShowWindowResult<TWindow> : OpenResultBase<TWindow>
        where TWindow : IWindow
    {
        private readonly object context;
        private readonly IDictionary<string, object> settings;

        [Import]
        public IWindowManager WindowManager { get; set; }

        readonly Func<TWindow> windowLocator = () => IoC.Get<TWindow>();

        /// <summary>
        /// Creates an instance of the <see cref="ShowWindowResult{TWindow}"/>.
        /// </summary>
        /// <param name="context">The view context.</param>
        /// <param name="settings">The optional window settings.</param>
        public ShowWindowResult(object context = null, IDictionary<string, object> settings = null)
        {
            this.context = context;
            this.settings = settings;
        }

        /// <summary>
        /// Creates an instance of the <see cref="ShowWindowResult{TWindow}"/>.
        /// </summary>
        /// <param name="window">The window instance.</param>
        /// <param name="context">The view context.</param>
        /// <param name="settings">The optional window settings.</param>
        public ShowWindowResult(TWindow window, object context = null, IDictionary<string, object> settings = null)
            : this(context, settings)
        {
            windowLocator = () => window;
        }

        public override void Execute(CoroutineExecutionContext context)
        {
            var window = windowLocator();

            OnInstanceResolved?.Invoke(window);

            window.AttemptingDeactivation += (s, e) =>
            {
                // Before deactivation, the owner link on the underlying WPF Window is cleared. If
                // the model is not a ViewAware or its view is not a Window, nothing changes.
                var w = (window as ViewAware)?.GetView() as System.Windows.Window;
                if (w != null)
                {
                    w.Owner = null;
                }
                return;
            };

            // ShowWindow does not block, so completion is raised here once the window is actually
            // closed, after OnShutDown. Deactivations that leave it open are ignored.
            window.Deactivated += (s, e) =>
            {
                if (!e.WasClosed)
                {
                    return;
                }
                OnShutDown?.Invoke(window);
                OnCompleted(null);
                return;
            };

            this.WindowManager.ShowWindow(window, this.context, this.settings);
        }
    }
}
