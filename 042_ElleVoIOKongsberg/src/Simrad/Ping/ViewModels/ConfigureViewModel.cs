/*
 * Backs the configuration dialog for a PingDevice. Edits go into a Config built from the device's
 * current one and reach the device only when Ok passes it to UpdateConfig; Cancel closes the
 * dialog without applying them.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Caliburn.Micro;

using ElleVo.IO.Kongsberg.Simrad.Ping.Models;

namespace ElleVo.IO.Kongsberg.Simrad.Ping.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        private readonly PingDevice _simradPing;
        private readonly Config _config;
    
        public ConfigureViewModel(PingDevice simradPing)
        {
            _simradPing = simradPing;
            _config = new Config(simradPing.Config);
            DisplayName = "Configuration Simrad Ping";
        }

        public int TransducerCount
        {    
            get => _config.TransducerCount;
            set
            {
                _config.TransducerCount = value;
                // Raises the change for AvailableTransducers so the selection list is rebuilt for
                // the new count.
                NotifyOfPropertyChange(()=>AvailableTransducers);
            }
        }

        /// <summary>
        /// Builds a new list from 1 to TransducerCount on every read. A count of 0 gives an empty
        /// list, and a negative count makes Enumerable.Range throw.
        /// </summary>
        public ObservableCollection<int> AvailableTransducers => new(Enumerable.Range(1, TransducerCount));

        public int SelectedTransducerIndex
        {
            get => _config.SelectedTransducerIndex;
            // This setter does not check the value against TransducerCount.
            set => _config.SelectedTransducerIndex = value;
        }

        public void Ok()
        {
            _simradPing.UpdateConfig(_config);
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
