using ElleVo.BigTextView.Models;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.IO.Sick.Core
{
    /// <summary>
    /// Contract a device-model plug-in fulfils: persistence, transport, initialization and message
    /// parsing.
    /// </summary>
    interface ISickLaserSpecialization : IUniqueName
    {
        /// <summary>
        /// Get the data source type supported by this specialization.
        /// </summary>
        DataSource DataSource { get; }

        /// <summary>
        /// Get the base text item used to display diagnostic information.
        /// </summary>
        TextItem TextItem { get; }

        /// <summary>
        /// Occurs when a specialization configuration value has changed.
        /// </summary>
        event EventHandler ConfigurationChanged;

        /// <summary>
        /// Create an XElement from the specialized configuration and data. 
        /// </summary>
        /// <param name="name">The name of the XElement.</param>
        /// <returns>An XElement containing the specialized configuration and data.</returns>
        XElement ToXElement(XName name);

        /// <summary>
        /// Initailize the specialized configuration and data.
        /// </summary>
        void FromXElement();

        /// <summary>
        /// Create a data tranport specialized for the interface type.
        /// </summary>
        /// <param name="streamResource">Hardware specific stream resource.</param>
        /// <returns>The StreamDataTransport instance associated with the interface
        /// type.</returns>
        StreamDataTransport CreateTransport(StreamResource streamResource);

        /// <summary>
        /// Brings the device-specific state up after a transport is set up.
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// Turns one received frame into a message object.
        /// </summary>
        SickMessage ParseMessage(byte[] messageBuffer);

        /// <summary>
        /// Returns true if the specialization consumed a message that answered no request.
        /// </summary>
        bool HandleUnsolicitedMessage(SickMessage message);

        /// <summary>
        /// Release the resources held by the specialization.
        /// </summary>
        void Cleanup();
    }
}
