using Caliburn.Micro;

namespace ElleVo.Framework.Results
{
    public partial class ShowSingleInstanceScreenResult<TScreen>
    {
        /// <summary>
        /// Shows the screen in a window of its own, once: when the screen's window is already open it
        /// is brought to the front and the result completes at once. Otherwise the result completes
        /// when the screen is closed, after OnShutDown has run.
        /// </summary>
        public override void Execute(CoroutineExecutionContext context)
        {
            var screen = screenLocator();

            if (screen.IsActive && screen.GetView() is System.Windows.Window openWindow)
            {
                openWindow.Activate();
                OnCompleted(null);
                return;
            }

            OnInstanceResolved?.Invoke(screen);

            screen.Deactivated += (s, e) =>
            {
                if (!e.WasClosed)
                {
                    return;
                }
                OnShutDown?.Invoke(screen);
                OnCompleted(null);
            };

            WindowManager.ShowWindow(screen, this.context, settings);
        }
    }
}
