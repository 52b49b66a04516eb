/*
 * Backs the configure-device dialog. It wraps the driver's current decode strategy in a view model
 * so edits stay local, and swaps in a fresh strategy only if the sentence type changes. Nothing
 * reaches the driver until SaveChanges is called.
 */
using System.Collections.Generic;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.IO.SubBottom.Models;
using System.Windows.Input;

namespace ElleVo.IO.SubBottom.ViewModels
{
    public class ConfigureViewModel : ViewModelBase
    {
        private readonly SubBottom driver;
        private DecodeStrategyViewModel decodeStrategyViewModel;
        private bool typeChanged = false;

        public ConfigureViewModel(SubBottom driver)
        {
            this.driver = driver;

            // Create throws ArgumentOutOfRangeException for any strategy that is not a
            // Bathy2000DecodeStrategy.
            DecodeStrategyViewModel = DecodeStrategyViewModel.Create(driver.DecodeStrategy);

            if (driver.DecodeStrategy is Bathy2000DecodeStrategy)
            {
                // Because the view model is already a Bathy2000 one, this assignment builds no new
                // strategy and typeChanged stays false.
                this.SentenceType = SentenceType.Bathy2000;
            }
        }

        public DecodeStrategyViewModel DecodeStrategyViewModel
        {
            get { return decodeStrategyViewModel; }
            set
            {
                decodeStrategyViewModel = value;
                RaisePropertyChanged("DecodeStrategyViewModel");
            }
        }

        private SentenceType sentenceType;
        public SentenceType SentenceType
        {
            get { return sentenceType; }
            set
            {
                sentenceType = value;
                if (sentenceType == SentenceType.Bathy2000)
                {
                    if (!(DecodeStrategyViewModel is Bathy2000DecodeStrategyViewModel))
                    {
                        // The new strategy is not installed on the driver yet; SaveChanges does
                        // that.
                        var decodeStrategy = new Bathy2000DecodeStrategy(driver);
                        DecodeStrategyViewModel = new Bathy2000DecodeStrategyViewModel(decodeStrategy);
                        typeChanged = true;
                    }
                }
                RaisePropertyChanged("SentenceType");
            }
        }

        public IEnumerable<SentenceType> SentenceTypeOptions
        {
            get
            {
                yield return SentenceType.Bathy2000;
            }
        }

        private RelayCommand okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                    okCommand =
                        new RelayCommand(param => OnOk(), param => true);
                return okCommand;
            }
        }
        private void OnOk()
        {
            DialogResult = true;
        }

        public void SaveChanges()
        {
            DecodeStrategyViewModel.Save();
            // Save runs first so that latency and message-time edits reach the strategy. The
            // driver ignores the same instance being assigned back, while a new instance replaces
            // the old one and disposes it.
            driver.DecodeStrategy = DecodeStrategyViewModel.DecodeStrategy;
            driver.NotifyConfigurationChanged();
        }

        public bool HasChanges()
        {
            return typeChanged || DecodeStrategyViewModel.HasChanges();
        }
    }
}
