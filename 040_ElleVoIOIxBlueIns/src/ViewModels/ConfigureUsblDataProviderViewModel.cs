/*
 * Edits one USBL data provider on a working copy. The constructor copies the model into private
 * fields, and the setters clamp latency and accuracy values to the provider's limits. HasChanges
 * compares the copy field by field with the model, SaveChanges writes it back and RevertChanges
 * copies the model in again. The INS's own beacon code for the slot is shown read-only from device
 * state, keyed by the slot beacon passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using static ElleVo.Common.Time.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using Area = ElleVo.Common.Units.Area;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <summary>
    /// Settings of one USBL output slot: the beacon whose fixes go to the INS, the latency and
    /// the accuracy override; the same page as the GPS one without the quality.
    /// </summary>
    class ConfigureUsblDataProviderViewModel : ConfigureDataProviderViewModel
    {
        /// <summary>
        /// The model being edited; nothing is written to it until SaveChanges.
        /// </summary>
        private readonly Models.UsblDataProvider usblDataProvider;
        private readonly IxBlueIns insDevice;
        /// <summary>
        /// Slot key for looking up the INS's beacon code. It is separate from the selectable beacon
        /// held in the beacon field.
        /// </summary>
        private readonly UsblBeacon usblBeacon;

        private Beacon beacon;
        private TimeSpan latency;
        private bool overrideAccuracy;
        private Length latitudeStdDev;
        private Length longitudeStdDev;
        private Length elevationStdDev;
        private Area latLonCovariance;

        public ConfigureUsblDataProviderViewModel(Models.UsblDataProvider usblDataProvider, IxBlueIns insDevice, UsblBeacon usblBeacon)
        {
            // Only the model is checked. A null device makes InsBeaconCode return empty instead of
            // failing.
            if (usblDataProvider == null)
            {
                throw new ArgumentNullException();
            }

            this.usblDataProvider = usblDataProvider;
            this.insDevice = insDevice;
            this.usblBeacon = usblBeacon;

            UpdateFromModel(usblDataProvider);
        }

        /// <summary>
        /// Resolved from the IoC container on each read; a null service gives an empty list.
        /// </summary>
        public IEnumerable<Beacon> Beacons => IoC.Get<IBeaconService>()?.Beacons ?? Enumerable.Empty<Beacon>();

        public Beacon UsblBeacon
        {
            get => beacon;
            set
            {
                if (beacon != value)
                {
                    beacon = value;
                    NotifyOfPropertyChange(nameof(UsblBeacon));
                }
            }
        }

        /// <summary>
        /// The beacon code that the INS holds for this USBL slot, empty until it has been read.
        /// </summary>
        public string InsBeaconCode =>
            insDevice?.State != null && insDevice.State.UsblInterfaceSentences.TryGetValue(usblBeacon, out var sentence) ? sentence.Code : string.Empty;

        /// <summary>
        /// Bound as text. The setter parses the input and ignores text that fails to parse or
        /// equals the current latency, keeping the stored value.
        /// </summary>
        public string Latency
        {
            get => latency.ToAgeSecondsString(3);
            set
            {
                var newLatency = value.ParseStringToTimeSpan();
                if (newLatency.HasValue && newLatency != latency)
                {
                    // Out-of-range input is clamped: a latency above MaxLatency is stored as
                    // MaxLatency, so the stored value can differ from what was typed.
                    latency = newLatency.Value.Clamp(
                        UsblDataProvider.MinLatency, 
                        UsblDataProvider.MaxLatency);
                        
                    // Notification is queued on the dispatcher rather than raised during the set,
                    // so bound views re-read the stored, possibly clamped value afterwards.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => NotifyOfPropertyChange(nameof(Latency))));
                }
            }
        }

        public bool OverrideAccuracy
        {
            get => overrideAccuracy;
            set
            {
                if (overrideAccuracy == value)
                    return;
                
                overrideAccuracy = value;
                NotifyOfPropertyChange(nameof(OverrideAccuracy));
            }
        }

        public Length LatitudeStdDev
        {
            get => latitudeStdDev;
            set
            {
                if (latitudeStdDev != value)
                {
                    // Clamped to MinStdDev through MaxStdDev. The change test uses the unclamped
                    // input, so a value beyond the limit that clamps to the current one still
                    // raises a notification.
                    latitudeStdDev = value.Clamp(
                        UsblDataProvider.MinStdDev,
                        UsblDataProvider.MaxStdDev);
                    
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => NotifyOfPropertyChange(nameof(LatitudeStdDev))));
                }
            }
        }

        public Length LongitudeStdDev
        {
            get => longitudeStdDev;
            set
            {
                if (longitudeStdDev != value)
                {
                    longitudeStdDev = value.Clamp(
                        UsblDataProvider.MinStdDev,
                        UsblDataProvider.MaxStdDev);
                    
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => NotifyOfPropertyChange(nameof(LongitudeStdDev))));
                }
            }
        }

        /// <summary>
        /// Covariance has its own limits, MinCovariance to MaxCovariance, unlike the three standard
        /// deviations.
        /// </summary>
        public Area LatLonCovariance
        {
            get => latLonCovariance;
            set
            {
                if (latLonCovariance != value)
                {
                    latLonCovariance = value.Clamp(
                        UsblDataProvider.MinCovariance, 
                        UsblDataProvider.MaxCovariance);
                    
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => NotifyOfPropertyChange(nameof(LatLonCovariance))));
                }
            }
        }

        public Length ElevationStdDev
        {
            get => elevationStdDev;
            set
            {
                if (elevationStdDev != value)
                {
                    elevationStdDev = value.Clamp(
                        UsblDataProvider.MinStdDev,
                        UsblDataProvider.MaxStdDev);
                        
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => NotifyOfPropertyChange(nameof(ElevationStdDev))));
                }
            }
        }

        /// <summary>
        /// Copies every field from the given model through the setters, so the accuracy values are
        /// clamped as usual and raise notifications.
        /// </summary>
        public void UpdateFromModel(Models.UsblDataProvider item)
        {
            UsblBeacon = item.UsblBeacon;
            // Latency is written to the field and notified directly, bypassing the setter's parse
            // and clamp, so a model value outside the limits is kept as it is.
            latency = item.Latency;
            NotifyOfPropertyChange(() => Latency);
            OverrideAccuracy = item.OverrideAccuracy;
            LatitudeStdDev = item.LatitudeStdDev;
            LongitudeStdDev = item.LongitudeStdDev;
            LatLonCovariance = item.LatLonCovariance;
            ElevationStdDev = item.ElevationStdDev;
        }

        /// <summary>
        /// Latency is compared through the field because the property is a formatted string.
        /// </summary>
        public override bool HasChanges()
        {
            return
                usblDataProvider.UsblBeacon != UsblBeacon ||
                usblDataProvider.Latency != latency ||
                usblDataProvider.OverrideAccuracy != OverrideAccuracy ||
                usblDataProvider.LatitudeStdDev != LatitudeStdDev ||
                usblDataProvider.LongitudeStdDev != LongitudeStdDev ||
                usblDataProvider.LatLonCovariance != LatLonCovariance ||
                usblDataProvider.ElevationStdDev != ElevationStdDev;
        }

        /// <summary>
        /// Copies the working values into the model only; nothing here sends them to the INS.
        /// </summary>
        public override void SaveChanges()
        {
            usblDataProvider.UsblBeacon = UsblBeacon;
            usblDataProvider.Latency = latency;
            usblDataProvider.OverrideAccuracy = OverrideAccuracy;
            usblDataProvider.LatitudeStdDev = LatitudeStdDev;
            usblDataProvider.LongitudeStdDev = LongitudeStdDev;
            usblDataProvider.LatLonCovariance = LatLonCovariance;
            usblDataProvider.ElevationStdDev = ElevationStdDev;
        }

        public override void RevertChanges()
        {
            // Does nothing when there are no differences. Otherwise it recopies every field from
            // the model, which also clamps the accuracy values again.
            if (HasChanges())
            {
                UpdateFromModel(usblDataProvider);
            }
        }
    }
}
