/*
 * Presents a MasterDataLink to the UI. It forwards IsEnabled to the model, copies FailureCount
 * with change notification on each Update, and offers a command that asks the model to update now.
 * Update copies the failure count before running the base refresh.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.NetworkService.DataLinks.Models;
using System.Windows.Input;

namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    public class MasterDataLinkViewModel : DataLinkViewModel
    {
        public MasterDataLinkViewModel(MasterDataLink dataLink)
            : base(dataLink)
        {
            this.dataLink = dataLink;
            // Update is virtual, so a derived view model's override runs here, before that derived
            // constructor's own body.
            Update();
        }

        public MasterDataLink MasterDataLink
        {
            get { return dataLink as MasterDataLink; }
        }

        public virtual ConfigureMasterDataLinkViewModel ConfigureVM
        {
            // Builds a new configuration view model on every read.
            get { return new ConfigureMasterDataLinkViewModel(MasterDataLink); }
        }

        public bool IsEnabled
        {
            get { return MasterDataLink.IsEnabled; }
            set
            {
                // The model setter raises ConfigChanged; this property sends no change
                // notification of its own.
                if (value != MasterDataLink.IsEnabled)
                {
                    MasterDataLink.IsEnabled = value;
                }
            }
        }

        private int failureCount;

        public int FailureCount
        {
            get { return failureCount; }
            set
            {
                if (value != failureCount)
                {
                    failureCount = value;
                    NotifyOfPropertyChange("FailureCount");
                }
            }
        }

        public override void Update()
        {
            FailureCount = MasterDataLink.FailureCount;
            base.Update();
        }

        private RelayCommand updateNowCommand;

        public ICommand UpdateNowCommand
        {
            get
            {
                if (updateNowCommand == null)
                {
                    // Created on first use and then reused; it can always execute.
                    updateNowCommand = new RelayCommand(
                        param =>
                        {
                            MasterDataLink.UpdateNow();
                        },
                        param => true);
                }
                return updateNowCommand;
            }
        }
    }
}
