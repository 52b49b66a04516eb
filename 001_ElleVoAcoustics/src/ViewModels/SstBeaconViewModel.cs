/*
 * Edits the interrogate and reply channels of an SstBeacon on top of the beacon editing inherited
 * from BeaconViewModel. InitializeData copies the beacon's channels into local fields. The setters
 * change only those fields and rebuild Name. SaveChanges writes the fields back to the beacon
 * before the base save runs, and HasChanges compares the fields with the beacon.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class SstBeaconViewModel : BeaconViewModel
    {
        private string interrogateChannel;
        private string replyChannel;

        public SstBeaconViewModel(SstBeacon beacon, DialogButtons buttons) : base(beacon, buttons)
        {
            DisplayName = "Small Seismic Transponder (MF)";
        }

        public SstBeacon SstBeacon => Beacon as SstBeacon;

        public IEnumerable<string> InterrogateChannels => SstBeacon.InterrogateChannels.Value;

        public IEnumerable<string> ReplyChannels => SstBeacon.ReplyChannels.Value;

        public string InterrogateChannel
        {
            get => interrogateChannel;
            set
            {
                if (value != interrogateChannel)
                {
                    interrogateChannel = value;
                    // Name is rebuilt from its current value and both channels, so changing either
                    // channel updates the shown name at once.
                    Name = SstBeacon.FormatName(Name, interrogateChannel, replyChannel);
                    NotifyOfPropertyChange(nameof(InterrogateChannel));
                }
            }
        }

        public string ReplyChannel
        {
            get => replyChannel;
            set
            {
                if (replyChannel != value)
                {
                    replyChannel = value;
                    Name = SstBeacon.FormatName(Name, interrogateChannel, replyChannel);
                    NotifyOfPropertyChange(nameof(ReplyChannel));
                }
            }
        }

        public override void InitializeData()
        {
            // The fields are set directly rather than through the setters, so loading neither
            // renames the beacon nor raises change notifications.
            interrogateChannel = SstBeacon.InterrogateChannel;
            replyChannel = SstBeacon.ReplyChannel;
        }

        /// <summary>
        /// Only the two channels are compared here; the base class's HasChanges is not called.
        /// </summary>
        public override bool HasChanges() => interrogateChannel != SstBeacon.InterrogateChannel || replyChannel != SstBeacon.ReplyChannel;

        public override void SaveChanges()
        {
            SstBeacon.InterrogateChannel = interrogateChannel;
            SstBeacon.ReplyChannel = replyChannel;
            base.SaveChanges();
        }
    }
}
