/*
 * Shows a publishing link's update interval as seconds text and a countdown to the next update,
 * both refreshed on each Update call. Setting the text converts it back and stores it in the
 * model.
 */
using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using System;

namespace ElleVo.NetworkService.DataLinks.ViewModels
{
    public class PublishingDataLinkViewModel : MasterDataLinkViewModel
    {
        public PublishingDataLinkViewModel(PublishingDataLink dataLink)
            : base(dataLink)
        {
            // The base constructor's Update call has already run this override; this call repeats
            // it once this class is fully constructed.
            Update();
        }

        public PublishingDataLink PublishingDataLink
        {
            get { return dataLink as PublishingDataLink; }
        }

        public override ConfigureMasterDataLinkViewModel ConfigureVM
        {
            get { return new ConfigurePublishingDataLinkViewModel(PublishingDataLink); }
        }

        public string UpdateInterval
        {
            // For example, an interval of 2.5 s shows as "2.5 s" and one of 90 s as "90.0 s".
            get { return $"{PublishingDataLink.UpdateInterval.TotalSeconds:0.0} s"; }
            set
            {
                try
                {
                    // Any exception from the conversion or from the model setter is swallowed, so
                    // text that cannot be used leaves no error behind.
                    PublishingDataLink.UpdateInterval = value.FromSecondsString();
                }
                catch
                {
                } // ignore
            }
        }

        /// <summary>
        /// The last interval seen by Update, used to raise the UpdateInterval notification only
        /// when the model's value has changed.
        /// </summary>
        TimeSpan updateInterval;

        public string TimeToNextUpdate
        {
            get { return timeToNextUpdate; }
            set
            {
                if (value != timeToNextUpdate)
                {
                    timeToNextUpdate = value;
                    NotifyOfPropertyChange("TimeToNextUpdate");
                }
            }
        }

        string timeToNextUpdate;

        public override void Update()
        {
            // Any exception stops the refresh at that step and is swallowed, so values set before
            // it remain as they are.
            try
            {
                base.Update();

                if (PublishingDataLink.UpdateInterval != updateInterval)
                {
                    updateInterval = PublishingDataLink.UpdateInterval;
                    OnPropertyChanged("UpdateInterval");
                }

                // Time to Next Update
                TimeToNextUpdate = PublishingDataLink.NextUpdateTime.HasValue
                    ? (PublishingDataLink.NextUpdateTime - TimeController.SystemNow).ToAgeString(1)
                    : "--";
            }
            catch (Exception)
            {
            }
        }
    }
}
