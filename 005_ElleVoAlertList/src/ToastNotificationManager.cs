/*
 * Shows alert toasts in one borderless, topmost window, centred over the main window or, when
 * there is none, over the primary screen. Only one toast is kept at a time: while it is open,
 * later alerts only update its content, and its Deactivated event frees the slot for a new window.
 * ShowToast and ClearAllToasts both run their work through the application dispatcher.
 */
using ElleVo.AppCore.Alerts.Models;
using Caliburn.Micro;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using ElleVo.AlertList.ViewModels;
using ElleVo.Common.Extensions;

namespace ElleVo.AlertList
{
    [Export(typeof(IToastNotificationManager))]
    public class ToastNotificationManager : IToastNotificationManager
    {
        private ToastNotificationViewModel currentToast;
        private readonly IWindowManager windowManager;
        private const double ToastHeight = 110;
        private const double ToastWidth = 420;


        [ImportingConstructor]
        public ToastNotificationManager(IWindowManager windowManager)
        {
            this.windowManager = windowManager;
        }

        public void ShowToast(IAlertEvent alertEvent)
        {
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                if (currentToast != null)
                {
                    currentToast.UpdateAlertEvent(alertEvent);
                    return;
                }
                var toastViewModel = new ToastNotificationViewModel(alertEvent);
                toastViewModel.Deactivated += (s, e) =>
                {
                    // Checks that the slot still holds this toast, so a late Deactivated from an
                    // old window cannot clear a newer one.
                    if (currentToast == toastViewModel)
                        currentToast = null;
                };
                currentToast = toastViewModel;

                // Calculate center position
                var position = CalculateCenterPosition();

                // ShowActivated false keeps the toast from taking focus, and ShowInTaskbar false
                // keeps it out of the taskbar.
                var settings = new Dictionary<string, object>
                {
                    ["WindowStyle"] = WindowStyle.None,
                    ["ResizeMode"] = ResizeMode.NoResize,
                    ["ShowInTaskbar"] = false,
                    ["Topmost"] = true,
                    ["ShowActivated"] = false,
                    ["AllowsTransparency"] = false,
                    ["Left"] = position.X,
                    ["Top"] = position.Y,
                    ["Width"] = ToastWidth,
                    ["Height"] = ToastHeight
                };

                // Show the toast window
                windowManager.ShowWindow(toastViewModel, null, settings);
            });
        }
        /// <summary>
        /// Example: a main window at Left 100, Top 50, sized 1220 by 710, gives (100 + 800/2, 50 +
        /// 600/2) = (500, 350). With no main window on a 1920 by 1080 screen, the result is (750,
        /// 485).
        /// </summary>
        private Point CalculateCenterPosition()
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                // Center over the main window
                double left = mainWindow.Left + ((mainWindow.ActualWidth - ToastWidth) / 2);
                double top = mainWindow.Top + ((mainWindow.ActualHeight - ToastHeight) / 2);

                return new Point(left, top);
            }
            else
            {
                // Center on screen if no main window
                var screenWidth = SystemParameters.PrimaryScreenWidth;
                var screenHeight = SystemParameters.PrimaryScreenHeight;

                double left = (screenWidth - ToastWidth) / 2;
                double top = (screenHeight - ToastHeight) / 2;
                return new Point(left, top);
            }
        }

        /// <summary>
        /// Closes the open toast, if any, and empties the slot so the next alert opens a new
        /// window.
        /// </summary>
        public void ClearAllToasts()
        {
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                if (currentToast != null)
                {
                    currentToast.Close();
                    currentToast = null;
                }
            });
        }
    }
}
