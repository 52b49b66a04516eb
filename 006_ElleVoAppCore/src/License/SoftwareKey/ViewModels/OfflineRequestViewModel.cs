namespace ElleVo.AppCore.License.SoftwareKey.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;

    using Caliburn.Micro;

    using Microsoft.Win32;

    using global::ElleVo.Framework.Results;
    using ElleVo.AppCore.License.SoftwareKey.Models;

    using MessageBox = System.Windows.MessageBox;

    internal sealed class OfflineRequestViewModel : Screen
    {
        private readonly IOfflineRequest offlineRequest;

        private string request;

        private string response;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineRequestViewModel"/> class.
        /// </summary>
        /// <param name="offlineRequest">
        /// The offline request.
        /// </param>
        public OfflineRequestViewModel(IOfflineRequest offlineRequest)
        {
            this.offlineRequest = offlineRequest;
            this.DisplayName = "Offline License Request";
            // The request is built once, when the window is created. Each offline request object
            // stores its session there, and that is required before ProcessResponse.
            this.Request = offlineRequest.GenerateRequest();
        }

        /// <summary>
        /// Gets or sets the request.
        /// </summary>
        public string Request
        {
            get
            {
                return this.request;
            }

            set
            {
                if (this.request == value)
                {
                    return;
                }

                this.request = value;
                this.NotifyOfPropertyChange("Request");
            }
        }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public string Response
        {
            get
            {
                return this.response;
            }

            set
            {
                if (this.response == value)
                {
                    return;
                }

                this.response = value;
                this.NotifyOfPropertyChange("Response");
                // CanCheckOut depends on Response, so its guard must be notified as well.
                this.NotifyOfPropertyChange("CanCheckOut");
            }
        }

        /// <summary>
        /// Copy the request to the clipboard.
        /// </summary>
        public void Copy()
        {
            Clipboard.SetDataObject(this.Request, false);
        }

        /// <summary>
        /// Gets a value indicating whether can copy.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.Request);
            }
        }

        /// <summary>
        /// Save the request to a local file.
        /// </summary>
        public IEnumerable<IResult> SaveRequestToFile()
        {
            var sfd = new SaveFileDialog { DefaultExt = ".xml", Filter = "XML (*.xml)|*.xml" };
            yield return Show.CommonDialog(sfd);
            // An XML declaration line is written before the request text. If the dialog is
            // cancelled the file name is empty, and the write is still attempted.
            File.WriteAllLines(sfd.FileName, new[] { @"<?xml version=""1.0"" encoding=""utf-8""?>", this.Request });
            ExploreFile(sfd.FileName);
        }

        /// <summary>
        /// Select a file in the Windows Explorer.
        /// </summary>
        /// <param name="filePath">
        /// The file path.
        /// </param>
        /// <returns>
        /// True if the file was located, false otherwise.
        /// </returns>
        public static bool ExploreFile(string filePath)
        {
            // Returns false without starting Explorer when the path does not exist.
            if (!File.Exists(filePath))
            {
                return false;
            }

            filePath = Path.GetFullPath(filePath);
            // The quotes keep paths that contain spaces as a single /select argument.
            Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether can save request to file.
        /// </summary>
        public bool CanSaveRequestToFile
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.Request);
            }
        }

        /// <summary>
        /// Gets the manual request url.
        /// </summary>
        public string ManualRequestUrl
        {
            get
            {
                return "https://licensing.example/solo/customers/ManualRequest.aspx";
            }
        }

        /// <summary>
        /// Goto the SoftwareKey website.
        /// </summary>
        public void OpenWebsite()
        {
            WebServiceHelper.OpenManualRequestUrl();
        }

        /// <summary>
        /// Paste the clipboard to the response.
        /// </summary>
        public void Paste()
        {
            this.Response = Clipboard.GetText();
        }

        /// <summary>
        /// Process the response data as a check out request.
        /// </summary>
        public void ProcessResponse()
        {
            try
            {
                this.offlineRequest.ProcessResponse(this.Response);
                // The window closes only when the response was accepted. On an exception it stays
                // open, so the text can be corrected.
                this.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error");
            }
        }

        /// <summary>
        /// Gets a value indicating whether can check out.
        /// </summary>
        public bool CanCheckOut
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.Response);
            }
        }

        /// <summary>
        /// Close the window.
        /// </summary>
        public void Close()
        {
            TryClose();
        }

        /// <summary>
        /// Close the window with a result.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        public void Close(object sender)
        {
            TryClose(true);
        }
    }
}
