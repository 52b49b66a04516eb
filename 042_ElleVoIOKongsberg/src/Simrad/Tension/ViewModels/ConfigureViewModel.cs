/*
 * Backs a configuration dialog for the tension device. It lists every ForceObservation data source
 * offered by the real-time observation service and lets the user pick one for each of four roles,
 * plus a maximum age. Selections are stored as ids in a Config instance created from the device's
 * current Config. The device only receives that instance when Ok passes it to UpdateConfig; Cancel
 * closes without doing so.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.IO.Kongsberg.Simrad.Tension.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Kongsberg.Simrad.Tension.ViewModels
{
    internal class ConfigureViewModel : Screen
    {
        private SimradTension _simradTension;
        private Config _config;


        private DataSource<ForceObservation> _CDE1DataSource;
        private DataSource<ForceObservation> _CDE2DataSource;
        private DataSource<ForceObservation> _LCEDataSource;
        private DataSource<ForceObservation> _towTensionDataSource;

        public ConfigureViewModel(SimradTension simradTension)
        {
            _simradTension = simradTension;

            // Edits go to this new instance, which reaches the device only through UpdateConfig in
            // Ok.
            _config = new Config(simradTension.Config);

            ForceDataSources = new ObservableCollection<DataSource<ForceObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<ForceObservation>());

            // Each saved id is matched against the listed sources, and an id with no matching
            // source leaves that selection null.
            _CDE1DataSource = ForceDataSources.FirstOrDefault(i => i.Id == _config.CDE1DataSource);
            _CDE2DataSource = ForceDataSources.FirstOrDefault(i => i.Id == _config.CDE2DataSource);
            _LCEDataSource = ForceDataSources.FirstOrDefault(i => i.Id == _config.LCEDataSource);
            _towTensionDataSource = ForceDataSources.FirstOrDefault(i => i.Id == _config.TowTensionDataSource);
        }

        public ObservableCollection<DataSource<ForceObservation>> ForceDataSources { get; }

        /// <summary>
        /// Exposed as the non-generic DataSource type. A value that is not a
        /// DataSource&lt;ForceObservation&gt; becomes null and is saved as Guid.Empty, the same as
        /// clearing the selection. The other three roles repeat this pattern.
        /// </summary>
        public DataSource CDE1DataSource
        {
            get { return _CDE1DataSource; }
            set
            {
                // Setting the current value again returns before the config is touched or a change
                // is raised.
                if (_CDE1DataSource == value) return;
                _CDE1DataSource = value as DataSource<ForceObservation>;
                _config.CDE1DataSource = _CDE1DataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(() => CDE1DataSource);
            }
        }

        public DataSource CDE2DataSource
        {
            get { return _CDE2DataSource; }
            set
            {
                if (_CDE2DataSource == value) return;
                _CDE2DataSource = value as DataSource<ForceObservation>;
                _config.CDE2DataSource = _CDE2DataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(() => CDE2DataSource);
            }
        }

        public DataSource LCEDataSource
        {
            get { return _LCEDataSource; }
            set
            {
                if (_LCEDataSource == value) return;
                _LCEDataSource = value as DataSource<ForceObservation>;
                _config.LCEDataSource = _LCEDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(() => LCEDataSource);
            }
        }

        public DataSource TowTensionDataSource
        {
            get { return _towTensionDataSource; }
            set
            {
                if (_towTensionDataSource == value) return;
                _towTensionDataSource = value as DataSource<ForceObservation>;
                _config.TowTensionDataSource = _towTensionDataSource?.Id ?? System.Guid.Empty;;
                NotifyOfPropertyChange(() => TowTensionDataSource);
            }
        }

        /// <summary>
        /// Reads and writes the config directly and raises no change notification.
        /// </summary>
        public System.TimeSpan MaxAge
        {
            get { return _config.MaxAge; }
            set { _config.MaxAge = value; }
        }


        /// <summary>
        /// Hands the edited config to the device, then closes the dialog with a true result.
        /// </summary>
        public void Ok()
        {
            _simradTension.UpdateConfig(_config);
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

    }
}
