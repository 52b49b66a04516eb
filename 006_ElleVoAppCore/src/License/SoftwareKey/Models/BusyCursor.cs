/*
 * Shows the wait cursor until the WPF dispatcher next goes idle; SetBusyState overrides the mouse
 * cursor once, and repeat calls while busy change nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    internal static class BusyCursor
    {
        private static bool isBusy;

        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        private static void SetBusyState(bool busy)
        {
            if (busy != isBusy)
            {
                isBusy = busy;
                Mouse.OverrideCursor = busy ? Cursors.Wait : null;

                if (isBusy)
                {
                    // A zero-interval timer at ApplicationIdle priority ticks once pending work is
                    // done, and its handler restores the cursor and stops the timer.
                    new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, DispatcherTimerTick, Application.Current.Dispatcher);
                }
            }
        }

        private static void DispatcherTimerTick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            if (dt != null)
            {
                SetBusyState(false);
                dt.Stop();
            }
        }
    }
}
