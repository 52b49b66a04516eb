/*
 * Backs the configuration dialog for a NortekNmea device. Setting the device builds a
 * NortekNmeaDecodeStrategyViewModel over its decode strategy, and OkCommand copies the edited
 * values into that strategy and sets a true dialog result.
 */
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    public class ConfigureNortekNmeaViewModel : ViewModelBase
    {
        NortekNmea ixseaOctans;
        RelayCommand okCommand;

        public ConfigureNortekNmeaViewModel(NortekNmea ixseaOctans)
        {
            NortekNmea = ixseaOctans;
        }

        public NortekNmea NortekNmea
        {
            get => ixseaOctans;
            set
            {
                // Assigning the same device again keeps the existing strategy view model and its
                // unsaved edits.
                if (ixseaOctans != value)
                {
                    ixseaOctans = value;
                    DecodeStrategyVM = new NortekNmeaDecodeStrategyViewModel(ixseaOctans.NortekNmeaDecodeStrategy);
                }
            }
        }

        public NortekNmeaDecodeStrategyViewModel DecodeStrategyVM { get; set; }

        public ICommand OkCommand
        {
            get
            {
                // Created once on first read, and it can always execute.
                return okCommand ?? (okCommand = new RelayCommand(
                               param => OnOk(),
                               param => true));
            }
        }

        void OnOk()
        {
            DecodeStrategyVM.Save();
            DialogResult = true;
        }
    }
}
