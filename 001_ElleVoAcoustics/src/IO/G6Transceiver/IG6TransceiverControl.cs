/*
 * Declares a named, loadable, disposable G6 transceiver device that sends requests and exposes
 * communication state and view models for display. Callers such as the request progress view model
 * check IsInitialized first, and when it is false they call InitializeTransceiver before
 * SendRequestAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Interfaces;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public interface IG6TransceiverControl : ElleVo.IODevice.IDevice, ILoadable, IUniqueName, IDisposable, I6GDevice
    {
        Task SendRequestAsync(G6TransceiverRequest request);
        void SendRequest(G6TransceiverRequest request);
        /// <summary>
        /// Takes the caller's progress reporter and cancellation source, so initialization reports
        /// into the same progress display and can be cancelled with the same token as the request
        /// that follows.
        /// </summary>
        Task InitializeTransceiver(Progress<CommandProgress> progress, CancellationTokenSource cts);

        string InitTimeout { get; }

        void Save();

        bool IsCommsOpen { get; }
        bool IsIoOk { get; }
        bool IsInitialized { get; set; }

        ElleVo.Common.ViewModel.ViewModelBase CommunicationSummaryViewModel { get; }
        Caliburn.Micro.Screen ConfigurationViewModel { get; }
        Caliburn.Micro.Screen ReadOnlyConfigurationViewModel { get; }

        TimeSpan TransceiverCommandTimeout();

        Task SetPowerAndCisAsync(PowerGain powerGain, CIS cis);
    }
}
