/*
 * Shows application message boxes as Caliburn.Micro windows. Every public overload ends in one of
 * three builders, each of which resolves an IMessageBox from IoC, copies the message, caption,
 * buttons, default button and image onto it, and can hook a caller's callback to its Deactivated
 * event. Show and ShowAsync pass the box to ShowDialog, and ShowWithoutStopping passes it to
 * ShowDialogWithoutStopping. Both of those make the main window the owner, and they cancel the box
 * when there is no main window. Show returns the box's Result after the dispatch call returns,
 * while ShowAsync returns the box itself.
 */
using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Extensions;

namespace ElleVo.Framework
{
    public static class MessageBox
    {
        // no caption or icon
        public static MessageBoxResult Show(String message)
            => Show(message, String.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxButton.OK, null);

        // no icon
        public static MessageBoxResult Show(String message, String caption)
            => Show(message, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxButton.OK, null);

        // default button based on options
        public static MessageBoxResult Show(String message, String caption, MessageBoxButton options)
            => Show(message, caption, options, MessageBoxImage.None, GetDefaultButton(options), null);

        // default button based on options
        public static MessageBoxResult Show(String message, String caption, MessageBoxButton options, MessageBoxImage image)
            => Show(message, caption, options, image, GetDefaultButton(options), null);

        /// <summary>
        /// The default button comes from GetDefaultButton(OK), which gives OK.
        /// </summary>
        public static MessageBoxResult ShowError(String message)
            => Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);

        public static MessageBoxResult Show(String message, string caption,
            MessageBoxButton options, MessageBoxImage image, MessageBoxButton defaultButton)
            => Show(message, caption, options, image, defaultButton, null);

        /// <summary>
        /// Only this entry point turns on ShowApplyToAll; the other Show overloads leave the
        /// trailing flag false, and ShowWithoutStopping and ShowAsync never set it.
        /// </summary>
        public static MessageBoxResult ShowWithApplyAll(String message, string caption,
            MessageBoxButton options, MessageBoxImage image)
            => Show(message, caption, options, image, GetDefaultButton(options), null, true);

        public static MessageBoxResult Show(String message, string caption,
            MessageBoxButton options, MessageBoxImage image, MessageBoxButton defaultButton,
            Action<IMessageBox> callback, bool showApplyAll = false)
        {
            var msgBox = IoC.Get<IMessageBox>();
            msgBox.IsModal = true;
            msgBox.Message = message;
            msgBox.Caption = caption;
            msgBox.Buttons = options;
            msgBox.DefaultButton = defaultButton;
            msgBox.MessageBoxImage = image;
            msgBox.ShowApplyToAll = showApplyAll;
            if (callback != null)
            {
                // The handler receives the same box, so the callback can read Result and any other
                // state the dialog set; it is subscribed once per call and never removed here.
                msgBox.Deactivated += (e, g) => callback(msgBox);
            }
            // WPF windows must be created on the UI thread, so showing goes through the
            // application dispatcher; Result is read only once this call has returned.
            Application.Current.Dispatcher.InvokeIfRequired(() => ShowDialog(msgBox));
            return msgBox.Result;
        }

        public static void ShowWithoutStopping(string message, String caption,
            MessageBoxButton options = MessageBoxButton.OK,
            MessageBoxImage image = MessageBoxImage.Information,
            MessageBoxButton defaultButton = MessageBoxButton.OK,
            Action<IMessageBox> callback = null)
        {
            var msgBox = IoC.Get<IMessageBox>();
            // Non-modal: this method returns nothing, so a caller learns the outcome only through
            // the callback.
            msgBox.IsModal = false;
            msgBox.Message = message;
            msgBox.Caption = caption;
            msgBox.Buttons = options;
            msgBox.DefaultButton = defaultButton;
            msgBox.MessageBoxImage = image;
            if (callback != null)
            {
                msgBox.Deactivated += (e, g) => callback(msgBox);
            }
            Application.Current.Dispatcher.InvokeIfRequired(() => ShowDialogWithoutStopping(msgBox));
        }

        public static IMessageBox ShowAsync(String message, string caption,
            MessageBoxButton options, MessageBoxImage image, MessageBoxButton defaultButton,
            Action<IMessageBox> callback)
        {
            var msgBox = IoC.Get<IMessageBox>();
            msgBox.IsModal = true;
            msgBox.Message = message;
            msgBox.Caption = caption;
            msgBox.Buttons = options;
            msgBox.DefaultButton = defaultButton;
            msgBox.MessageBoxImage = image;
            if (callback != null)
            {
                msgBox.Deactivated += (e, g) => callback(msgBox);
            }
            // Unlike Show, this dispatches through InvokeWithoutBlocking and hands back the
            // configured box rather than its Result, so the caller can watch the box or rely on
            // the callback.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() => ShowDialog(msgBox));
            return msgBox;
        }

        private static void ShowDialog(IMessageBox msgBox)
        {
            var windowMgr = IoC.Get<IWindowManager>();
            // make sure there is a current window to worry about
            if (Application.Current.MainWindow == null)
            {
                // if not, cancel the dialog
                msgBox.Cancel();
                return;
            }
            // Caliburn's window manager copies each entry of this settings object onto the created
            // window: fixed size, no taskbar button, owned by the main window and kept on top.
            dynamic settings = new ExpandoObject();
            settings.ResizeMode = ResizeMode.NoResize;
            settings.ShowInTaskbar = false;
            settings.Owner = Application.Current.MainWindow;
            settings.Topmost = true;

            // When the main window hasn't loaded yet, display is deferred until its Loaded event.
            if (Application.Current.MainWindow.IsLoaded)
            {
                windowMgr.ShowDialog(msgBox, null, settings);
            }
            else
            {
                // The variable is declared before it is assigned so the lambda can refer to itself
                // and unsubscribe, which makes the handler run only once.
                RoutedEventHandler handleWindowLoaded = null;
                handleWindowLoaded = (o, e) =>
                {
                    Application.Current.MainWindow.Loaded -= handleWindowLoaded;
                    // Background priority lets Loaded processing finish before the box appears; on
                    // this deferred path the box is switched to non-modal and shown with
                    // ShowWindow, so nothing blocks on it.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                        () =>
                        {
                            // show the message box without stopping
                            msgBox.IsModal = false;
                            windowMgr.ShowWindow(msgBox, null, settings);
                        });
                };
                Application.Current.MainWindow.Loaded += handleWindowLoaded;
            }
        }

        /// <summary>
        /// This uses the same main-window check and window settings as ShowDialog, but both
        /// branches use ShowWindow, so the box never blocks its caller.
        /// </summary>
        private static void ShowDialogWithoutStopping(IMessageBox msgBox)
        {
            var windowMgr = IoC.Get<IWindowManager>();
            // make sure there is a current window to worry about
            if (Application.Current.MainWindow == null)
            {
                // if not, cancel the dialog
                msgBox.Cancel();
                return;
            }
            dynamic settings = new ExpandoObject();
            settings.ResizeMode = ResizeMode.NoResize;
            settings.ShowInTaskbar = false;
            settings.Owner = Application.Current.MainWindow;
            settings.Topmost = true;

            if (Application.Current.MainWindow.IsLoaded)
            {
                // show the message box without stopping
                windowMgr.ShowWindow(msgBox, null, settings);
            }
            else
            {
                RoutedEventHandler handleWindowLoaded = null;
                handleWindowLoaded = (o, e) =>
                {
                    Application.Current.MainWindow.Loaded -= handleWindowLoaded;
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                        (System.Action) (() => windowMgr.ShowWindow(msgBox, null, settings)));
                };
                Application.Current.MainWindow.Loaded += handleWindowLoaded;
            }
        }

        /// <summary>
        /// YesNo and YesNoCancel give Yes, while OK, OKCancel and any other value give OK; for
        /// example, Show(msg, cap, MessageBoxButton.YesNoCancel) opens with Yes as the default.
        /// </summary>
        private static MessageBoxButton GetDefaultButton(MessageBoxButton options)
        {
            switch (options)
            {
                case MessageBoxButton.YesNo:
                case MessageBoxButton.YesNoCancel:
                    return MessageBoxButton.Yes;
                case MessageBoxButton.OK:
                case MessageBoxButton.OKCancel:
                default:
                    return MessageBoxButton.OK;
            }
        }
    }
}
