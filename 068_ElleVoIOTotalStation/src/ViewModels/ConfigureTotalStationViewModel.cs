using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;

namespace ElleVo.IO.TotalStation.ViewModels
{
    /// <summary>
    /// Settings dialog of the total station: which instrument's sentences are decoded, and the
    /// settings of that decode strategy.
    /// </summary>
    public class ConfigureTotalStationViewModel : ViewModelBase
    {
        /// <summary>
        /// The instruments that the device can decode, each with the strategy that reads it.
        /// </summary>
        private static readonly IList<Tuple<string, Type, Func<TotalStation, TotalStationDecodeStrategy>>> Instruments =
            new List<Tuple<string, Type, Func<TotalStation, TotalStationDecodeStrategy>>>
            {
                Tuple.Create<string, Type, Func<TotalStation, TotalStationDecodeStrategy>>("Trimble S6", typeof(TrimbleS6DecodeStrategy), t => new TrimbleS6DecodeStrategy(t)),
                Tuple.Create<string, Type, Func<TotalStation, TotalStationDecodeStrategy>>("Topcon GT-505", typeof(TopconGt505DecodeStrategy), t => new TopconGt505DecodeStrategy(t)),
                Tuple.Create<string, Type, Func<TotalStation, TotalStationDecodeStrategy>>("Topcon ES-105", typeof(TopconES105DecodeStrategy), t => new TopconES105DecodeStrategy(t)),
                Tuple.Create<string, Type, Func<TotalStation, TotalStationDecodeStrategy>>("Lever arm (PEMS)", typeof(LeverArmDecodeStrategy), t => new LeverArmDecodeStrategy(t))
            };

        private readonly TotalStation totalStation;
        private string selectedInstrument;
        private SaveableScreen decodeStrategyVM;
        private RelayCommand okCommand;

        public ConfigureTotalStationViewModel(TotalStation totalStation)
        {
            this.totalStation = totalStation ?? throw new ArgumentNullException(nameof(totalStation));

            selectedInstrument = Instruments.FirstOrDefault(i => i.Item2 == totalStation.DecodeStrategy?.GetType())?.Item1;
            DecodeStrategyVM = TotalStationDecodeStrategyViewModelFactory.Create(totalStation.DecodeStrategy);
        }

        public IEnumerable<string> InstrumentOptions => Instruments.Select(i => i.Item1);

        /// <summary>
        /// Choosing another instrument replaces the device's decode strategy at once, with that
        /// strategy's default settings.
        /// </summary>
        public string SelectedInstrument
        {
            get { return selectedInstrument; }
            set
            {
                var instrument = Instruments.FirstOrDefault(i => i.Item1 == value);
                if (instrument == null || value == selectedInstrument)
                {
                    return;
                }

                selectedInstrument = value;
                totalStation.DecodeStrategy = instrument.Item3(totalStation);
                DecodeStrategyVM = TotalStationDecodeStrategyViewModelFactory.Create(totalStation.DecodeStrategy);
                OnPropertyChanged("SelectedInstrument");
            }
        }

        /// <summary>
        /// The settings screen of the current decode strategy.
        /// </summary>
        public SaveableScreen DecodeStrategyVM
        {
            get { return decodeStrategyVM; }
            private set
            {
                decodeStrategyVM = value;
                OnPropertyChanged("DecodeStrategyVM");
            }
        }

        public System.Windows.Input.ICommand OkCommand
        {
            get { return okCommand ?? (okCommand = new RelayCommand(param => OnOk(), param => true)); }
        }

        private void OnOk()
        {
            // The strategy's edits are written first; the caller saves the device on a true result.
            if (DecodeStrategyVM != null && DecodeStrategyVM.HasChanges())
            {
                DecodeStrategyVM.SaveChanges();
            }
            DialogResult = true;
        }
    }
}
