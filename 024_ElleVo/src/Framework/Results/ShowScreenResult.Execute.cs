using Caliburn.Micro;

namespace ElleVo.Framework.Results
{
    public partial class ShowScreenResult<TScreen>
    {
        /// <summary>
        /// Shows the screen in a window of its own and completes when the screen is closed, after
        /// OnShutDown has run.
        /// </summary>
        public override void Execute(CoroutineExecutionContext context)
        {
            var screen = windowLocator();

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
