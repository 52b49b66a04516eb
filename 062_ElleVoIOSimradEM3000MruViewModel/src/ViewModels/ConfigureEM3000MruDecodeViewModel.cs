using ElleVo.Common.Commands;

namespace ElleVo.IO.SimradEM3000Mru.ViewModels
{
    /// <summary>
    /// Settings dialog of the EM3000 decode: latency and sigmas, written to the strategy on OK.
    /// </summary>
    class ConfigureEM3000MruDecodeViewModel : EM3000MruDecodeStrategyViewModel
    {
        private RelayCommand okCommand;

        public ConfigureEM3000MruDecodeViewModel(EM3000MruDecodeStrategy decodeStrategy)
            : base(decodeStrategy)
        {
            DisplayName = "Configure EM3000 MRU";
        }

        public System.Windows.Input.ICommand OkCommand
        {
            get { return okCommand ?? (okCommand = new RelayCommand(param => OnOk(), param => IsValid())); }
        }

        private void OnOk()
        {
            Save();
            DialogResult = true;
        }
    }
}
