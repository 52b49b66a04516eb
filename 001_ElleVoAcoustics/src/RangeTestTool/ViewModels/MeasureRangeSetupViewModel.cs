/*
 * Sets up a range measurement against a single target beacon, which defaults to the first
 * available beacon. That one target drives the selection, the execute check, the
 * configuration-status check, the CIS codes, the warnings and the transceiver request.
 */
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.ViewModels;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.Acoustics.RangeTestTool.ViewModels
{
    public class MeasureRangeSetupViewModel : MeasureSetupViewModel
    {
        Compatt6ViewModel targetBeacon;

        public MeasureRangeSetupViewModel(IBeaconService beaconProvider)
            : base(beaconProvider)
        {
            TargetBeacon = AvailableBeacons.FirstOrDefault();
        }

        public Compatt6ViewModel TargetBeacon
        {
            get
            {
                return targetBeacon;
            }
            set
            {
                targetBeacon = value;
                NotifyOfPropertyChange(() => TargetBeacon);
            }
        }

        /// <summary>
        /// Each get builds a new one-item collection from TargetBeacon, and the setter discards
        /// anything assigned, so changing TargetBeacon is the only way to change the selection;
        /// with no target the collection holds a single null.
        /// </summary>
        public override ObservableCollection<Compatt6ViewModel> SelectedBeacons
        {
            get
            {
                return new ObservableCollection<Compatt6ViewModel>() {TargetBeacon };
            }
            set
            {
            }
        }

        public override bool CanExecute
        {
            get
            {
                return TargetBeacon != null;
            }
        }

        public override G6TransceiverRequest GetRequest(TimeSpan receiveWait)
        {
            // Returns null instead of a request when no target has been chosen, matching
            // CanExecute being false in that case.
            return TargetBeacon == null ? null : new RequestMeasureRange(TargetBeacon.Compatt6);
        }

        public override bool AllSelectedHaveConfigurationStatus
        {
            get
            {
                return TargetBeacon.HasConfigurationStatus;
            }
        }

        /// <summary>
        /// Yields the target's CIS channel only when it has a configuration status, otherwise an
        /// empty sequence; as an iterator it is evaluated each time it is enumerated.
        /// </summary>
        public override IEnumerable<CIS> CISCodes
        {
            get
            {
                if (AllSelectedHaveConfigurationStatus)
                    yield return TargetBeacon.ConfigurationStatus.CISChannel;
                
            }
        }

        /// <summary>
        /// Checks a missing target before a missing configuration status, so only one message
        /// appears at a time; an empty string means nothing to report.
        /// </summary>
        public override string Warnings =>
            targetBeacon == null ? "No target beacon selected" : !targetBeacon.HasConfigurationStatus ? "Target beacon requires configuration status" : string.Empty;
    }
}
