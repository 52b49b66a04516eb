/*
 * Hooks into System.Diagnostics tracing and forwards each written message, with its category if
 * given, to the view model as a new log item.
 */
using System.Diagnostics;

namespace ElleVo.TraceListener.ViewModels
{
    internal class Listener : System.Diagnostics.TraceListener
    {
        readonly TraceListenerViewModel traceListenerViewModel;

        public Listener(TraceListenerViewModel traceListenerViewModel)
        {
            this.traceListenerViewModel = traceListenerViewModel;

            // Adding itself to the global listener list means every Trace call in the process
            // reaches this view model until Dispose removes it.
            Trace.Listeners.Add(this);
        }

        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Write and WriteLine are treated alike: each call becomes its own log item, so a line
        /// built from several Write calls shows as several items.
        /// </summary>
        public override void Write(string message)
        {
            traceListenerViewModel.AddLogItem(message);
        }

        public override void WriteLine(string message)
        {
            traceListenerViewModel.AddLogItem(message);
        }

        public override void WriteLine(string message, string category)
        {
            traceListenerViewModel.AddLogItem(message, category);
        }
    }
}
