/*
 * Defines the contract UlsLaser hands its model-specific work to: supplying the data sources
 * telegrams are published on, building the stream transport, decoding each received chunk, and
 * raising ConfigurationChanged.
 */
using System;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO._peldeNo.Core
{
    interface IUlsLaserSpecialization : IUniqueName
    {
        DataSource DataSource { get; }   
        TextItem TextItem { get; } 
        DataSource<LasTelegramObservation> LasTelegramDataSource { get; } 
        event EventHandler ConfigurationChanged;
        XElement ToXElement(XName name);
        void FromXElement();
        StreamDataTransport CreateTransport(StreamResource streamResource);
        void HandleStreamingTelegram(RawDataReceivedEventArgs e);
        void Cleanup();
    }
}
