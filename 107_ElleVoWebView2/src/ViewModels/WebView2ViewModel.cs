/*
 * Hosts one browser pane as a centre-docked tool and offers its page as a frame source. When the
 * view attaches, it builds a WebView2 environment with user data under local application data and
 * initialises the control. Only after that does it open any stored URL and register with the frame
 * source provider, and closing the pane unregisters it. Screenshots come from the DevTools
 * Page.captureScreenshot call, which serves both the save-to-PNG command and
 * GetFrame/GetFrameAsync. SaveState and LoadState keep the id and the current URL as XML.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.VideoCommon;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.WebView2.Views;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Time;

namespace ElleVo.WebView2.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class WebView2ViewModel : Tool, IFrameSource
    {
        /// <summary>
        /// Set in OnViewAttached and null before then. Name and GetFrame use it without a null
        /// check, so they need an attached view.
        /// </summary>
        WebView2View webView2View;
        /// <summary>
        /// The URL to open once the browser is ready, supplied by the constructor or by LoadState.
        /// </summary>
        string source;
        readonly string _cacheFolderPath;
        private readonly WebView2FrameSourceProvider frameSourceProvider;
        private ICommand screenCaptureCommand;

        public WebView2ViewModel()
        {
           // Resolved from the container at construction. The provider is only called through ?.,
           // so a null result just skips registration.
           frameSourceProvider = IoC.Get<WebView2FrameSourceProvider>();

            this.DisplayName = "Web View";
            // Cache file location cannot be set to a location in Program Files folder or it will fail: http://go.microsoft.com/fwlink/p?LinkId=619020
            _cacheFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NavView");
        }

        public WebView2ViewModel(string source)
            : this()
        {
            this.source = source;
        }
        public override PaneLocation PreferredLocation => PaneLocation.Center;

        /// <summary>
        /// Queries the installed runtime on every read, because GetInfo keeps no cached result.
        /// </summary>
        public bool IsInstalled => !(Models.WebView2Install.GetInfo().InstallType == Models.InstallType.NotInstalled);
        public bool IsNotInstalled => !IsInstalled;

        protected override async void OnViewAttached(object view, object context)
        {
            // Views of any other type are ignored, which leaves webView2View unset.
            if (!(view is WebView2View asWwebView2View)) return;
            webView2View = asWwebView2View;
           
            try
            {
                // A null browser folder selects the installed runtime, and the second argument
                // puts the user data folder at the path built in the constructor.
                CoreWebView2Environment webView2Environment = await CoreWebView2Environment.CreateAsync(null, _cacheFolderPath);
                await webView2View.WebView2.EnsureCoreWebView2Async(webView2Environment);
            }
            catch (Exception ex)
            {
                // If initialisation fails, the pane stays blank, does not navigate and is never
                // registered as a frame source.
                Trace.WriteLine(ex.Message);
                return;
            }

            if (!string.IsNullOrWhiteSpace(source))
            {
                webView2View.Navigate(source);
            }

            // Registration happens only after initialisation succeeds, so captures go to a ready
            // CoreWebView2.
            frameSourceProvider?.RegisterFrameSource(this);

        }

        protected override void OnDeactivate(bool close)
        {
            // A deactivation that is not a close, such as switching to another pane, keeps the
            // registration.
            if (close) frameSourceProvider?.UnregisterFrameSource(this);

            base.OnDeactivate(close);
        }

        public ICommand ScreenCaptureCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                if (screenCaptureCommand == null)
                {
                    screenCaptureCommand = new AsyncDelegateCommand(SaveScreenShotAsync);
                }
                return screenCaptureCommand;
            }
        }

        private async Task SaveScreenShotAsync()
        {
            try
            {
                // A null result means the capture failed, and then no dialog is shown.
                byte[] image = await CaptureScreenShotAsync();
                if (image != null)
                {
                    // The default file name is the current UTC time as a file-name-safe string
                    // plus ".png".
                    SaveFileDialog sfd = new SaveFileDialog { Filter = "Portable Network Graphic file (PNG) (*.png)|*.png", AddExtension = true, FileName = TimeController.UtcNow.ToSafeFileNameDateTimeString() + ".png" };
                    if (sfd.ShowDialog().GetValueOrDefault())
                    {
                        if (!String.IsNullOrWhiteSpace(sfd.FileName))
                        {
                            using (FileStream fs = File.Create(sfd.FileName))
                            {
                                using (MemoryStream ms = new MemoryStream(image))
                                {
                                    // Writes the decoded image bytes unchanged; File.Create
                                    // truncates any existing file.
                                    await ms.CopyToAsync(fs);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog or from writing the file are only traced.
                Trace.WriteLine(ex.Message);
            }
        }

        
        private async Task<byte[]> CaptureScreenShotAsync()
        {
            try
            {
                // Empty parameters leave the image format and area to the protocol defaults. The
                // reply is JSON whose "data" field holds the image as base64.
                var result = await webView2View.WebView2.CoreWebView2.CallDevToolsProtocolMethodAsync(
                    "Page.captureScreenshot",
                    "{}");
                // Json.NET matches "data" to Data case-insensitively and decodes the base64 text
                // into bytes.
                CaptureScreenShotResult screenShotResult = JsonConvert.DeserializeObject<CaptureScreenShotResult>(result);
                return screenShotResult.Data;
            }
            catch 
            {
            }
            // Any failure, such as an unattached view or a CoreWebView2 that is not yet created,
            // gives null.
            return null;
        }

        // these classes match the CDP protocol json, so do not have to match our naming conventions
        #pragma warning disable IDE1006 // Naming Styles

        // ReSharper disable InconsistentNaming
        private class CaptureScreenShotArgs
        {
            public string format { get; set; }
            public int quality { get; set; }
        }

        private class CaptureScreenShotResult
        {
            public Byte[] Data { get; set; }
        }
        // ReSharper restore InconsistentNaming
        #pragma warning restore IDE1006 // Naming Styles

        public override XElement SaveState(XName name)
        {
            // Id is always written, and Source only once the control has a URL.
            XElement element = new XElement(name, new XElement("Id", Id));
            Uri wv2Source = webView2View?.WebView2.Source;
            if (wv2Source != null)
                element.Add(new XElement("Source", wv2Source));
            return element;
        }
        public override void LoadState(XElement element)
        {
            if (element == null)
                return;
            // Keeps the current id when the element has none.
            id = (Guid?)element.Element("Id") ?? id;
            // Source is overwritten even when the element lacks it, becoming null. If the view is
            // not attached yet, OnViewAttached navigates to it later.
            source = (string)element.Element("Source");
            if (!string.IsNullOrWhiteSpace(source))
            {
                // Navigate drops this call if the view is in the middle of a navigation.
                webView2View?.Navigate(source);
            }
        }

        /// <summary>
        /// Taken from the view's address box text.
        /// </summary>
        public string Name => webView2View.Url.Text;
        public Frame GetFrame(TimeSpan timeout)
        {
            // Runs the async capture on the view's dispatcher thread and blocks for it; the timeout
            // argument is passed through but not applied.
            return webView2View.Dispatcher.InvokeAsync(() => GetFrameAsync(timeout)).Task.Unwrap().Result;
        }

        public string GetQr()
        {
            return string.Empty;
        }

        public bool ScreenGrab()
        {
            return false;
        }

        public QrResult GetQrResult()
        {
            return null;
        }

        public async Task<Frame> GetFrameAsync(TimeSpan timeout)
        {
            byte[] data = await CaptureScreenShotAsync();
            // Wraps the captured bytes in a Frame, or returns null when the capture failed.
            return data != null ? new Frame(data) : null;
        }
    }
}
