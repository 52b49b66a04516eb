/*
 * Dialog showing database write error details. Yes raises UserResponse with true and No raises it
 * with false; the value is named as a stop-logging choice. With no subscriber, nothing happens.
 */
using Caliburn.Micro;
using System;

namespace ElleVo.DataArchive.ViewModels
{
    internal class DatabaseWriteErrorViewModel : Screen
    {
        public event EventHandler<bool> UserResponse;

        public string ErrorDetails { get; set; }

        public void Yes()
        {
            NotifyUserReponse(true);
        }

        public void No()
        {
            NotifyUserReponse(false);
        }

        private void NotifyUserReponse(bool stopLogging)
        {
            UserResponse?.Invoke(this, stopLogging);
        }
    }
}
