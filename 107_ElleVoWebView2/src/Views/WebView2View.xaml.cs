/*
 * Code-behind for the browser pane. It holds routed-command handlers for back, forward, refresh,
 * stop and go-to-page, plus a Navigate entry point used by the view model. An isNavigating flag,
 * set by the NavigationStarting and NavigationCompleted handlers, decides whether refresh and
 * go-to-page or stop are enabled. Each change asks CommandManager to requery so the buttons update
 * at once.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElleVo.WebView2.Views
{
    public partial class WebView2View : UserControl
    {
        /// <summary>
        /// True between NavigationStarting and NavigationCompleted. It makes Refresh/GoToPage and
        /// BrowseStop exclusive of each other, and Navigate does nothing while it is set.
        /// </summary>
        private bool isNavigating = false;

        public WebView2View()
        {
            InitializeComponent();
        }

        #region Back

        private void BackCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.WebView2 != null && this.WebView2.CanGoBack;
        }

        private void BackCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            this.WebView2.GoBack();
        }

        #endregion //Back

        #region Forward

        private void ForwardCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.WebView2 != null && this.WebView2.CanGoForward;
        }

        private void ForwardCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            this.WebView2.GoForward();
        }

        #endregion //Forward

        #region Refresh

        private void RefreshCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only once the core is created and no navigation is in progress.
            e.CanExecute = this.WebView2?.CoreWebView2 != null && !isNavigating;
        }

        private void RefreshCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            this.WebView2.Reload();
        }

        #endregion //Refresh

        #region BrowseStop

        private void BrowseStopCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while a navigation is running on a created core.
            e.CanExecute = this.WebView2?.CoreWebView2 != null && isNavigating; 
        }

        private void BrowseStopCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            this.WebView2.Stop();
        }

        private void WebView_NavigationStarting(
            object sender,
            Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
        {
            isNavigating = true;
            RequeryCommands();
        }

        private void WebView_NavigationCompleted(
            object sender,
            Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            isNavigating = false;
            RequeryCommands();
        }

        private void RequeryCommands()
        {
            // WPF otherwise re-evaluates CanExecute mainly after input events, so without this
            // call Refresh and Stop could keep a stale state after navigation ends.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion BrowseStop

        #region GoToPage

        private void GoToPageCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.WebView2 != null && !isNavigating;
        }

        private async void GoToPageCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                // If the control is not initialised yet, this initialises it with default
                // settings; otherwise it returns at once.
                await this.WebView2.EnsureCoreWebView2Async();
                // The command parameter must be a string URL. A wrong type or a bad URL throws,
                // and the catch below only traces it.
                this.WebView2.CoreWebView2.Navigate((string)e.Parameter);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        #endregion //GoToPage

        /// <summary>
        /// Async void, so callers cannot await it or see its errors, which are only traced.
        /// </summary>
        internal async void Navigate(string source)
        {
            // Calls made during a navigation are dropped, not queued.
            if (this.WebView2 == null || isNavigating) return;

            try
            {
                await this.WebView2.EnsureCoreWebView2Async();
                this.WebView2.CoreWebView2.Navigate(source);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
    }
}
