using System;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.TeledyneProViewer.Core
{
    interface IProViewerSpecialization : IUniqueName
    {
        #region DataSources

        DataSource DataSource { get; } // Real time feedback stream view, static components like name and version may be exposed here
        TextItem TextItem { get; }    // Properties and status settings + I/O connection GET views

        #endregion

        #region Configuration status updates

        event EventHandler ConfigurationChanged;

        #endregion

        #region Configuration I/O

        /// <summary>
        /// Configuration is saved with ToXElement and restored with FromXElement, so both sides
        /// must agree on the element layout.
        /// </summary>
        XElement ToXElement(XName name);

        void FromXElement(XElement element);

        #endregion

        #region Stream data interfaces

        StreamDataTransport CreateTransport(StreamResource streamResource);

        /// <summary>
        /// Streaming telegrams arrive here as raw data events rather than through the configuration
        /// path.
        /// </summary>
        void HandleStreamingTelegram(RawDataReceivedEventArgs e);

        #endregion

        void Cleanup();
    }
}
