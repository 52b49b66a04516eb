using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Framework;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{

    /// <summary>
    /// This view model is used to implement a dialog box with Message and Error Details placeholders
    /// </summary>
    public class ErrorViewModel : Screen
    {
        internal ErrorViewModel(string message, string errorDetails)
        {
            DisplayName = @"Unhandled Exception";

            Message = message;
            ErrorDetails = errorDetails;
        }

        /// <summary>
        /// This is the message that is shown on the Error Dialog
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// This is either the error stack trace or an empty string (depending on the stack trace policy)
        /// </summary>
        public string ErrorDetails { get; set; }


        public void OK()
        {
            TryClose();
        }

        /// <summary>
        /// This creates the Error Dialog view model and then
        /// shows it as a dialog
        /// </summary>
        /// <param name="message">The message shown in the dialog</param>
        public static void CreateNew(string message)
        {
            ErrorViewModel.CreateNew(message, StackTracePolicy.OnlyWhenDebuggingOrRunningLocally);
        }

        public static void CreateNew(Exception exception)
        {
            ErrorViewModel.CreateNew(exception, StackTracePolicy.OnlyWhenDebuggingOrRunningLocally);
        }

        public static void CreateNew(Exception exception, StackTracePolicy policy)
        {
            // Only the innermost exception's message is shown, because each pass of the loop
            // overwrites it; the stack trace keeps every level, outermost first, with each inner
            // one after a "Caused by:" line.
            var message = exception.Message;
            var innerException = exception.InnerException;
            var stackTrace = new StringBuilder(exception.StackTrace);

            while (innerException != null)
            {
                message = innerException.Message;
                stackTrace.AppendFormat("\nCaused by: {0}\n\n{1}", innerException.Message, innerException.StackTrace);

                innerException = innerException.InnerException;
            }

            ErrorViewModel.CreateNew(message, stackTrace.ToString(), policy);
        }
        
        public static void CreateNew(string message, StackTracePolicy policy)
        {
            // No exception is given here, so the trace of this call site is captured instead; it
            // is dropped later unless the policy lets details be shown.
            ErrorViewModel.CreateNew(message, new StackTrace().ToString(), policy);
        }

        private static void CreateNew(string message, string stackTrace, StackTracePolicy policy)
        {
            string errorDetails = string.Empty;
            // Details are kept with Always, or with OnlyWhenDebuggingOrRunningLocally when a
            // debugger is attached; with any other policy the dialog shows an empty details area.
            if (policy == StackTracePolicy.Always || 
                (policy == StackTracePolicy.OnlyWhenDebuggingOrRunningLocally && IsRunningUnderDebugOrLocalhost))
            {
                errorDetails = stackTrace ?? string.Empty;
            }

            // With no running WPF application or no dispatcher there is nowhere to show a dialog,
            // so the error is silently dropped.
            if (Application.Current == null)
                return;

            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher == null)
                return;

            // The dialog must be created on the UI thread, so callers on worker threads are
            // marshalled through the dispatcher.
            dispatcher.InvokeIfRequired(() =>
            {
                DialogHelper.ShowDialog(new ErrorViewModel(message, errorDetails));
            });
        }

        /// <summary>
        /// Despite the name, this only checks for an attached debugger.
        /// </summary>
        private static bool IsRunningUnderDebugOrLocalhost
        {
            get
            {
                return Debugger.IsAttached;
            }
        }
    }

}
