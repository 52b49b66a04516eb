/*
 * Shows the most recent decoded telegram for whichever custom telegram strategy the user selects.
 * Selecting a strategy moves the NewDataSentence subscription from the old strategy's data source
 * to the new one. The handler only stores the latest sentence, and the periodic Update takes it
 * and passes it to a single CustomTelegramViewModel. Closing the screen clears the selection,
 * which removes the subscription.
 */
using System.Collections.Generic;
using System.Threading;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.Framework;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class DecodeInputViewModel : DispatcherPeriodicScreen
    {
        private CustomTelegramStrategy selectedItem;
        private CustomTelegramViewModel selectedCustomTelegramVm;
        /// <summary>
        /// Latest sentence from the data source, written by the event handler and taken by Update.
        /// Both sides swap it with Interlocked.Exchange, so only the newest sentence since the
        /// previous Update survives.
        /// </summary>
        private DataSentence dataSentence;

        public DecodeInputViewModel(ConfigurableInput configurableInput)
        {
            // The strategies are copied into a new list here, so strategies added to the device
            // afterwards do not appear in it.
            this.TelegramStrategies = new List<CustomTelegramStrategy>();
            foreach (CustomTelegramStrategy cts in configurableInput.CustomTelegramStrategies)
            {
                this.TelegramStrategies.Add(cts);
            }            
        }

        public List<CustomTelegramStrategy> TelegramStrategies { get; private set; }

        public CustomTelegramStrategy SelectedItem
        {
            get { return this.selectedItem; }
            set
            {                
                if (this.selectedItem != null && this.selectedItem.DataSource != null)
                {
                    this.selectedItem.DataSource.NewDataSentence -= this.OnNewDataSentence;
                }

                this.selectedItem = value;

                if (this.selectedItem != null && this.selectedItem.DataSource != null)
                {
                    this.selectedItem.DataSource.NewDataSentence += this.OnNewDataSentence;                    
                }

                NotifyOfPropertyChange(() => this.SelectedItem);
            }
        }

        public CustomTelegramViewModel SelectedCustomTelegramVm
        {
            get { return selectedCustomTelegramVm; }
            set
            {
                this.selectedCustomTelegramVm = value;
                NotifyOfPropertyChange(() => this.SelectedCustomTelegramVm);
            }
        }

        private void OnNewDataSentence(object sender, DataSentenceEventArgs e)
        {
            Interlocked.Exchange(ref this.dataSentence, e.DataSentence);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                this.SelectedItem = null;
            }

            base.OnDeactivate(close);
        }

        public override void Update()
        {
            // Taking and clearing in one exchange means each sentence is handled once. A sentence
            // that is not a CustomTelegram becomes null here and is ignored.
            var dataSentence = Interlocked.Exchange(ref this.dataSentence, null) as CustomTelegram;
            if (dataSentence != null)
            {
                // The first telegram creates the view model. Later telegrams, including those from
                // a newly selected strategy, update that same instance.
                if (SelectedCustomTelegramVm == null)
                {
                    SelectedCustomTelegramVm = new CustomTelegramViewModel(dataSentence);
                    return;
                }

                SelectedCustomTelegramVm.DataSentence = dataSentence;
            }
        }
    }
}
