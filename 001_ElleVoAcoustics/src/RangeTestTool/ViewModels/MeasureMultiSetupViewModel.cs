using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.ViewModels;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Acoustics.RangeTestTool.ViewModels
{
    public abstract class MeasureMultiSetupViewModel : MeasureSetupViewModel
    {
        private int interrogationCycles;
        private bool hasSourceBeacon;
        private Compatt6ViewModel sourceBeacon;
        private IUniqueName selectedSource;
       
        public MeasureMultiSetupViewModel(IBeaconService beaconService)
            :base(beaconService)
        {
            // The source flag is set before any source exists; the SelectedSource assignment below
            // settles both flag and beacon.
            HasSourceBeacon = true;
            // Null when no beacons are available; replaced as soon as SelectedSource is assigned.
            SourceBeacon = AvailableBeacons.FirstOrDefault();
            AvailableSources = new AddRangeObservableCollection<IUniqueName>();
            SelectedBeacons = new System.Collections.ObjectModel.ObservableCollection<Compatt6ViewModel>();
            AvailableSources.Add(new UniqueName("Transceiver", Guid.Empty));
            // Selects the transceiver entry while it is still the only item, so the view model
            // starts with no source beacon.
            SelectedSource = AvailableSources.Last();
            // Every available beacon starts out both as a possible source and as selected for
            // querying.
            foreach (var bvm in AvailableBeacons)
            {
                AvailableSources.Add(bvm.Compatt6);
                SelectedBeacons.Add(bvm);
            }
            // Starts at one cycle; the value is passed unchecked into the timeout and the request.
            InterrogationCycles = 1;
        }

        public int InterrogationCycles
        {
            get
            {
                return interrogationCycles;
            }
            set
            {
                interrogationCycles = value;
                NotifyOfPropertyChange(() => InterrogationCycles);
            }
        }

        public bool HasSourceBeacon
        {
            get
            {
                return hasSourceBeacon;
            }
            set
            {
                hasSourceBeacon = value;
                NotifyOfPropertyChange(() => HasSourceBeacon);
            }
        }

        public Compatt6ViewModel SourceBeacon
        {
            get
            {
                return sourceBeacon;
            }
            set
            {
                sourceBeacon = value;
                NotifyOfPropertyChange(() => SourceBeacon);
            }
        }

        public AddRangeObservableCollection<IUniqueName> AvailableSources { get; set; }

        public IUniqueName SelectedSource
        {
            get
            {
                return selectedSource;
            }
            set
            {
                selectedSource = value;
                // Guid.Empty marks the transceiver entry added in the constructor; assigning null
                // here throws.
                if (selectedSource.Id == Guid.Empty)
                {
                    HasSourceBeacon = false;
                    SourceBeacon = null;
                }
                else
                {
                    HasSourceBeacon = true;
                    // Reuses the matching available view model, so BeaconsToQuery can exclude it;
                    // otherwise wraps the choice in a new view model.
                    SourceBeacon = AvailableBeacons.FirstOrDefault(b => b.Compatt6 == value) ?? new Compatt6ViewModel(value as Compatt6, DialogButtons.None);
                }
            }
        }

        protected IEnumerable<Compatt6> BeaconsToQuery
        {
            get
            {
                //All beacons to query - if there is a source beacon selected it takes precedence, and is not included in the query
                return HasSourceBeacon ? SelectedBeacons.Where(s => s != SourceBeacon).Select(s => s.Compatt6) : SelectedBeacons.Select(s => s.Compatt6);
            }
        }

        /// <summary>
        /// Throws if the source flag is set while SourceBeacon is null.
        /// </summary>
        public override bool AllSelectedHaveConfigurationStatus => SelectedBeacons.All(s => s.Compatt6.ConfigurationStatus != null) &&
            (!HasSourceBeacon || SourceBeacon.Compatt6.ConfigurationStatus != null);

        /// <summary>
        /// Without a source, the distinct channels of the selected beacons; with one, the source
        /// channel is appended if absent. Empty when any status is missing.
        /// </summary>
        public override IEnumerable<CIS> CISCodes
        {
            get
            {
                var CISCodes = new List<CIS>();
                if (AllSelectedHaveConfigurationStatus)
                {
                    if (!HasSourceBeacon)
                    {
                        return SelectedBeacons.Select(s => s.ConfigurationStatus.CISChannel).Distinct();
                    }

                    //If source beacon is not null then build a list from beacons to interrogate, adding the single CIS separately
                    CISCodes.AddRange(SelectedBeacons.Select(s => s.Compatt6.ConfigurationStatus.CISChannel).Distinct());
                    if (!CISCodes.Contains(SourceBeacon.ConfigurationStatus.CISChannel))
                    {
                        CISCodes.Add(SourceBeacon.Compatt6.ConfigurationStatus.CISChannel);
                    }
                }

                return CISCodes;
            }
        }

        public override bool CanExecute

        {
            get
            {
                //If we have a source beacon, we must have a configuration status
                if (HasSourceBeacon)
                {
                    if (SourceBeacon == null)
                    {
                        return false;
                    }

                    if (SourceBeacon.ConfigurationStatus == null)
                    {
                        return false;
                    }
                }

                //We must have at least one beacon to query
                if (BeaconsToQuery.Any() == false)
                {
                    return false;
                }


                //If there are beacons that are both Wideband 2 and Wideband 2+, we cannot interrogate because the CIS codes will be different
                if (BeaconsToQuery.Select(s => s.WidebandVersion).Distinct().Count() > 1)
                {
                    return false;
                }

                return true;
            }
        }

        public override string Warnings
        {
            get
            {

                StringBuilder warnings = new StringBuilder();
                //IF we have a source beacon, it must be not null and must have a valid configuration
                if (HasSourceBeacon)
                {
                    if (SourceBeacon == null)
                    {
                        warnings.AppendLine("Source Beacon has not been assigned");
                    }
                    else if (SourceBeacon.ConfigurationStatus == null)
                    {
                        warnings.AppendLine("The source beacon does not have a valid configuration status.");
                    }
                }

                //We must have at least one beacon to query
                if (BeaconsToQuery.Any() == false)
                {
                    warnings.AppendLine("No beacons have been selected to query.");
                }

                //If there are beacons that are both Wideband 2 and Wideband 2+, we cannot interrogate because the CIS codes will be different
                if (SelectedBeacons.Select(s => s.Compatt6.WidebandVersion).Distinct().Count() > 1)
                {
                    warnings.AppendLine("Cannot mix Wideband 2 with Wideband 2+ - all addresses must be below 5000 or all must be above 5000");
                }

                return warnings.ToString();
            }
        }

        public override TimeSpan GetTimeout(G6TransceiverController transceiverController, PowerGain transceiverPG, PowerGain compattPG)
        {
            // Keys off SourceBeacon, not HasSourceBeacon; both are set together by SelectedSource.
            if (SourceBeacon != null)
            {
                return transceiverController.GetTimeOutSI(compattPG.ReceiveWaitTime, compattPG.BlockingPeriod, InterrogationCycles, BeaconsToQuery.Count());
            }
            
            //SI is the only one with no source beacon
            return transceiverController.GetTimeOutSI(transceiverPG.ReceiveWaitTime, transceiverPG.BlockingPeriod, InterrogationCycles, BeaconsToQuery.Count());
        }
        
    }
}
