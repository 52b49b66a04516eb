/*
 * Edits a wideband sub-mini beacon's interrogate channel, reply channel and turn-around time on
 * top of BeaconViewModel. Edits are held in fields that InitializeData seeds from the model,
 * HasChanges compares and SaveChanges writes back. Choosing an HPR channel on either side copies
 * it to the other side. An HPR interrogate channel also rebuilds the list of allowed turn-around
 * times. The turn-around time is stored as a TimeSpan and exposed as text such as "12.5 ms".
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElleVo.Acoustics.ViewModels
{
    public class WsmBeaconViewModel : BeaconViewModel
    {
        private string interrogateChannel;

        private string replyChannel;

        private TimeSpan turnAroundTime;

        public WsmBeaconViewModel(WsmBeacon beacon, DialogButtons buttons)
            : base(beacon, buttons)
        {
            this.DisplayName = "Wideband Sub Mini";
        }

        public WsmBeacon WsmBeacon => Beacon as WsmBeacon;

        public IEnumerable<string> InterrogateChannels => WsmBeacon.InterrogateChannels;

        public IEnumerable<string> ReplyChannels => WsmBeacon.ReplyChannels;

        public string InterrogateChannel
        {
            get => interrogateChannel;
            set
            {
                if (value != interrogateChannel)
                {
                    interrogateChannel = value;
                    // Setting ReplyChannel here calls back into this setter with the same value,
                    // which stops at the equality check, so the mirroring does not loop.
                    if (WsmBeacon.IsHprChannel(interrogateChannel))
                    {
                        ReplyChannel = interrogateChannel;
                        UpdateTurnAroundTime(interrogateChannel);
                    }
                    // Formatted after the reply channel may have been updated, so the name uses
                    // both current channels.
                    Name = WsmBeacon.FormatName(Name, interrogateChannel, replyChannel);
                    NotifyOfPropertyChange(() => InterrogateChannel);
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
                    if (WsmBeacon.IsHprChannel(replyChannel))
                    {
                        // The reply side does not refresh the turn-around times itself; the
                        // InterrogateChannel setter does that when the value actually changes.
                        InterrogateChannel = replyChannel;
                    }
                    NotifyOfPropertyChange(() => ReplyChannel);
                }
            }
        }

        public string TurnAroundTime
        {
            // Shows one decimal place, so a TimeSpan of 12.5 milliseconds reads "12.5 ms".
            get => string.Format("{0:0.0} ms", turnAroundTime.TotalMilliseconds);

            set
            {
                // Everything except digits, dots and commas is stripped before parsing, so "12.5
                // ms" becomes 12.5. Null or unparsable text leaves the time unchanged.
                if (value != null &&
                    double.TryParse(Regex.Replace(value, @"[^0-9.,]", ""), out var tat))
                {
                    turnAroundTime = tat.ToTimeSpanFromMilliseconds();
                    NotifyOfPropertyChange(() => TurnAroundTime);
                }
            }
        }

        public ObservableCollection<string> TurnAroundTimes { get; } = new ObservableCollection<string>();

        private void UpdateTurnAroundTime(string channel)
        {
            var tats = WsmBeacon.GetTurnAroundTimes(channel).ToList();
            // Keeps the current list and selection when the present time is still valid for the
            // new channel; otherwise the list is rebuilt and, unless the present time is valid,
            // the first entry picked.
            if (TurnAroundTimes.Any() && tats.Contains(turnAroundTime))
                return;

            TurnAroundTimes.Clear();
            foreach (var tat in tats)
                TurnAroundTimes.Add(string.Format("{0:0.0} ms", tat.TotalMilliseconds));
            // The chosen list entry is fed back through the TurnAroundTime setter, which parses
            // the "x.x ms" text back into the TimeSpan.
            if (!tats.Contains(turnAroundTime))
                TurnAroundTime = TurnAroundTimes.First();
        }

        public override void InitializeData()
        {
            // Fields are assigned directly rather than through the setters, so the channel
            // mirroring and name formatting are skipped while loading.
            interrogateChannel = WsmBeacon.InterrogateChannel;
            replyChannel = WsmBeacon.ReplyChannel;
            turnAroundTime = WsmBeacon.TurnAroundTime;
            UpdateTurnAroundTime(interrogateChannel);
        }

        public override bool HasChanges()
        {
            // Changes are judged only on the three fields held in this class.
            return (
                (interrogateChannel != WsmBeacon.InterrogateChannel) ||
                (replyChannel != WsmBeacon.ReplyChannel) ||
                (turnAroundTime != WsmBeacon.TurnAroundTime)
            );
        }

        public override void SaveChanges()
        {
            // The three edited values are written to the model before base.SaveChanges runs.
            WsmBeacon.InterrogateChannel = interrogateChannel;
            WsmBeacon.ReplyChannel = replyChannel;
            WsmBeacon.TurnAroundTime = turnAroundTime;
            base.SaveChanges();
        }
    }
}
