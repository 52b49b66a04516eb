/*
 * Coroutine results that show modal UI and map the outcome onto Caliburn.Micro completion. They
 * cover a message box built from the IoC container, a window or screen shown as a dialog through
 * the imported window manager, and a Win32 common dialog. Each Execute blocks in ShowDialog, then
 * raises Completed with WasCancelled set unless the dialog returned true. The message box result
 * also keeps its box, so callers can later ask which button was chosen.
 */
using Caliburn.Micro;
using ElleVo.Framework.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Framework.Results
{
    public class ShowMessageBoxResult : IResult
    {
        private object _context;
        private IDictionary<string, object> _settings;
        private string message;
        private string caption;
        private MessageBoxButton buttons;
        private MessageBoxButton defaultButton;
        private MessageBoxImage messageBoxImage;
        private Action<IMessageBox> callback;

        public event EventHandler<ResultCompletionEventArgs> Completed;
        private IMessageBox msgBox;

        [Import]
        public IWindowManager WindowManager;

        public ShowMessageBoxResult(string message
            , string caption = null
            , MessageBoxButton buttons = MessageBoxButton.OK
            , MessageBoxImage image = MessageBoxImage.None
            , MessageBoxButton defaultButton = MessageBoxButton.OK
            , Action<IMessageBox> callback = null)
        {
            this.message = message;
            this.caption = caption;
            this.buttons = buttons;
            this.defaultButton = defaultButton;
            this.messageBoxImage = image;
            this.callback = callback;
        }

        public void Execute(CoroutineExecutionContext context)
        {
            // A fresh message box is fetched on every Execute and kept in msgBox for WasSelected.
            // The stored options are copied onto it before it is shown.
            msgBox = IoC.Get<IMessageBox>();
            msgBox.Message = message;
            msgBox.Caption = caption;
            msgBox.Buttons = buttons;
            msgBox.DefaultButton = defaultButton;
            msgBox.MessageBoxImage = messageBoxImage;
            if (callback != null)
            {
                // The callback runs from the box's Deactivated event, so it sees the box while
                // ShowDialog is still running and before Completed is raised.
                msgBox.Deactivated += (s, e) =>
                {
                    callback(msgBox);
                    return;
                };
            }
            // ShowDialog returns a nullable bool, and only true counts as accepted; false and null
            // both set WasCancelled.
            var result = WindowManager.ShowDialog(msgBox, _context, _settings);
            Completed?.Invoke(this, new ResultCompletionEventArgs { WasCancelled = !result.GetValueOrDefault(false) });
        }

        public bool WasSelected(MessageBoxResult result)
        {
            // Before Execute, msgBox is null, so this returns false; afterwards it defers to the
            // box's own check.
            return msgBox?.WasSelected(result) == true;
        }
    }

    public class ShowWindowDialogResult<TWindow> : IResult
        where TWindow : IWindow
    {
        private readonly TWindow _dialog;
        private readonly object _context;
        private readonly IDictionary<string, object> _settings;

        public event EventHandler<ResultCompletionEventArgs> Completed;

        [Import]
        public IWindowManager WindowManager { get; set; }

        public ShowWindowDialogResult(TWindow dialog, object context = null, IDictionary<string, object> settings = null)
        {
            _dialog = dialog;
            _context = context;
            _settings = settings;
        }

        public void Execute(CoroutineExecutionContext context)
        {
            // Uses the same mapping as the message box: true completes normally, while false or
            // null marks the result cancelled.
            var r = WindowManager.ShowDialog(_dialog, _context, _settings);
            Completed?.Invoke(this, new ResultCompletionEventArgs { WasCancelled = !r.GetValueOrDefault(false) });
        }
    }

    public class ShowScreenDialogResult<TScreen> : IResult
        where TScreen : Caliburn.Micro.IScreen
    {
        private readonly TScreen _dialog;
        private readonly object _context;
        private readonly IDictionary<string, object> _settings;

        public event EventHandler<ResultCompletionEventArgs> Completed;

        [Import]
        public IWindowManager WindowManager { get; set; }

        public ShowScreenDialogResult(TScreen dialog, object context = null, IDictionary<string, object> settings = null)
        {
            _dialog = dialog;
            _context = context;
            _settings = settings;
        }

        public void Execute(CoroutineExecutionContext context)
        {
            var r = WindowManager.ShowDialog(_dialog, _context, _settings);
            Completed?.Invoke(this, new ResultCompletionEventArgs { WasCancelled = !r.GetValueOrDefault(false) });
        }
    }

    public class ShowCommonDialogResult : IResult
    {
        private readonly Microsoft.Win32.CommonDialog _commonDialog;

        public event EventHandler<ResultCompletionEventArgs> Completed;

        public ShowCommonDialogResult(Microsoft.Win32.CommonDialog commonDialog)
        {
            _commonDialog = commonDialog;
        }

        public void Execute(CoroutineExecutionContext context)
        {
            // Blocks until the user closes the dialog. It returns true only when the user
            // confirmed, so cancelling marks the result cancelled.
            var r = _commonDialog.ShowDialog();
            Completed?.Invoke(this, new ResultCompletionEventArgs { WasCancelled = !r.GetValueOrDefault(false) });
        }
    }
}
