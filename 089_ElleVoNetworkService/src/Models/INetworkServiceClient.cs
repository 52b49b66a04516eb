/*
 * Data-link provider that can be switched on or off and raises ConfigChanged. It saves its
 * settings to and restores them from XML elements. It loads and unloads asynchronously under a
 * settable cancellation token.
 */
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.NetworkService.Models
{
    public interface INetworkServiceClient : IDataLinkProvider
    {
        bool IsEnabled { get; set; }

        event EventHandler ConfigChanged;

        CancellationToken CancellationToken { get; set; }

        XElement ToXElement(XName name);

        void FromXElement(XElement element);

        Task LoadAsync();

        Task UnloadAsync();
    }
}
