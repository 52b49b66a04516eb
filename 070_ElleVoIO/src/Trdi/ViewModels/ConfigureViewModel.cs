/*
 * Backs the TRDI configuration dialog: it holds a decode strategy view model, lets the user switch
 * sentence type, and applies the result to the driver. The constructor builds a view model for the
 * driver's current strategy and then sets SentenceType to match it. Changing SentenceType later
 * swaps in a brand-new strategy and view model bound to the driver. Nothing reaches the driver
 * until SaveChanges, which saves the view model, assigns its strategy to the driver and announces
 * the change.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Trdi.Models;
using ElleVo.IO.TrdiPD4.ViewModels;
using System.Collections.Generic;
using System.Windows.Input;


namespace ElleVo.IO.Trdi.ViewModels
{
    public class ConfigureViewModel : ViewModelBase
    {
        private readonly TRdiPD4Driver trdi;
        private TRdiDecodeStrategyViewModel trdiDecodeStrategyViewModel;
        /// <summary>
        /// Set on any swap of strategy type and never cleared, so switching back to the original
        /// type still counts as a change.
        /// </summary>
        private bool typeChanged = false;
        private RdiSentenceType sentenceType;
        private RelayCommand okCommand;
        public ConfigureViewModel(TRdiPD4Driver trdi)
        {
            this.trdi = trdi;
            TrdiDecodeStrategyViewModel = TRdiDecodeStrategyViewModel.Create(trdi.TRdiDecodeStrategy);

            // Type tests map the current strategy to a sentence type, and any strategy not listed
            // falls through to PD0. If the view model from Create already matches, the
            // SentenceType setter keeps it and typeChanged stays false.
            if (trdi.TRdiDecodeStrategy is Pd4DecodeStrategy)
                SentenceType = RdiSentenceType.PD4;
            else if (trdi.TRdiDecodeStrategy is Pd5DecodeStrategy)

                SentenceType = RdiSentenceType.PD5;
            else if (trdi.TRdiDecodeStrategy is Pd3DecodeStrategy)
                SentenceType = RdiSentenceType.PD3;
            else if (trdi.TRdiDecodeStrategy is AsciiEnsembleStrategy)
                SentenceType = RdiSentenceType.AsciiEnsemble;
            else
                SentenceType = RdiSentenceType.PD0;
        }
        #region ViewModel Members

        public TRdiDecodeStrategyViewModel TrdiDecodeStrategyViewModel
        {
            get { return trdiDecodeStrategyViewModel; }
            set
            {
                trdiDecodeStrategyViewModel = value;
                RaisePropertyChanged("TrdiDecodeStrategyViewModel");
            }
        }

        public RdiSentenceType SentenceType
        {
            get { return sentenceType; }
            set
            {
                sentenceType = value;
                // Each branch replaces the view model only when it is not already the matching
                // type. The new strategy is fresh, so edits made under another type are discarded,
                // and the driver's own strategy is untouched until SaveChanges.
                if (sentenceType == RdiSentenceType.PD0 && !(TrdiDecodeStrategyViewModel is Pd0DecodeStrategyViewModel))
                {
                    var pd0DecodeStrategy = new Pd0DecodeStrategy(trdi);
                    TrdiDecodeStrategyViewModel = new Pd0DecodeStrategyViewModel(pd0DecodeStrategy);
                    typeChanged = true;
                }
                else if (sentenceType == RdiSentenceType.PD4 && !(TrdiDecodeStrategyViewModel is Pd4DecodeStrategyViewModel))
                {
                    var pd4DecodeStrategy = new Pd4DecodeStrategy(trdi);
                    TrdiDecodeStrategyViewModel = new Pd4DecodeStrategyViewModel(pd4DecodeStrategy);
                    typeChanged = true;
                }
                else if (sentenceType == RdiSentenceType.PD5 && !(TrdiDecodeStrategyViewModel is Pd5DecodeStrategyViewModel))
                {
                    var pd5DecodeStrategy = new Pd5DecodeStrategy(trdi);
                    TrdiDecodeStrategyViewModel = new Pd5DecodeStrategyViewModel(pd5DecodeStrategy);
                    typeChanged = true;
                }
                else if (sentenceType == RdiSentenceType.PD3 && !(TrdiDecodeStrategyViewModel is Pd3DecodeStrategyViewModel))
                {
                    var pd3DecodeStrategy = new Pd3DecodeStrategy(trdi);
                    TrdiDecodeStrategyViewModel = new Pd3DecodeStrategyViewModel(pd3DecodeStrategy);
                    typeChanged = true;
                }
                else if (sentenceType == RdiSentenceType.AsciiEnsemble && !(TrdiDecodeStrategyViewModel is AsciiEnsembleDecodeStrategyViewModel))
                {

                    var asciiDecodeStrategy = new AsciiEnsembleStrategy(trdi);
                    TrdiDecodeStrategyViewModel = new AsciiEnsembleDecodeStrategyViewModel(asciiDecodeStrategy);
                    typeChanged = true;
                }
                RaisePropertyChanged("SentenceType");
            }
        }

        /// <summary>
        /// Fixed order of the choices offered to the UI.
        /// </summary>
        public IEnumerable<RdiSentenceType> SentenceTypeOptions
        {
            get
            {
                yield return  RdiSentenceType.PD0;
                yield return RdiSentenceType.PD3;
                yield return RdiSentenceType.PD4;
                yield return RdiSentenceType.PD5;
                yield return RdiSentenceType.AsciiEnsemble;
            }
        }


        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // Always enabled. It only closes the dialog with a true result and does not
                    // call SaveChanges.
                    okCommand = new RelayCommand(o => OnOk(), o => true);
                }
                return okCommand;
            }
        }
        private void OnOk()
        {
            DialogResult = true;
        }

        private RelayCommand deviceTerminalCommand;

        public ICommand DeviceTerminalCommand
        {
            get
            {
                if (deviceTerminalCommand == null)
                {
                    deviceTerminalCommand = new RelayCommand(o => DeviceTerminal(), o => CanDeviceTerminal());
                }
                return deviceTerminalCommand;
            }
        }
        private void DeviceTerminal()
        {
            // Opens the device control dialog against the same driver.
            DialogHelper.ShowDialog(new WorkhorseControlViewModel(trdi));
        }
        public bool CanDeviceTerminal()
        {
            return true;
        }
        #endregion

        public void SaveChanges()
        {
            // Saving first puts the edited values into the strategy before the driver's setter
            // disposes the old strategy and rebuilds the transport. When the view model still
            // holds the driver's current instance, the assignment below is ignored, and only the
            // saved edits take effect.
            TrdiDecodeStrategyViewModel.Save();

            trdi.TRdiDecodeStrategy = TrdiDecodeStrategyViewModel.TRdiDecodeStrategy;

            trdi.NotifyConfigurationChanged();
        }

        public bool HasChanges()
        {
            // True after a type swap, or when the current strategy view model reports its own
            // edits.
            return typeChanged || TrdiDecodeStrategyViewModel.HasChanges();
        }
    }
}
