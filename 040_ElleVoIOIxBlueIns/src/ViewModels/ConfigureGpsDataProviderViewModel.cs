/*
 * Edits a working copy of a GPS data provider's settings for a configuration screen. The
 * constructor loads every value from the model, the bound properties keep edits in local fields,
 * SaveChanges writes them all back and RevertChanges reloads them. HasChanges compares each local
 * field with the model, so the screen can tell whether there is anything to save. Latency, the
 * standard deviations and the covariance are clamped to limits defined on GpsDataProvider as they
 * are set, and their change notifications are queued on the dispatcher so the view re-reads the
 * clamped value. Data-source choices come live from the shared real-time observation service.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using static ElleVo.Common.Time.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using Area = ElleVo.Common.Units.Area;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    class ConfigureGpsDataProviderViewModel : ConfigureDataProviderViewModel
    {
        private readonly Models.GpsDataProvider gpsDataProvider;

        /// <summary>
        /// Pending edits, kept apart from the model until SaveChanges copies them over.
        /// </summary>
        private DataSource<Geographic2DObservation> geographic2DDataSource;
        private DataSource<ElevationObservation> elevationDataSource;
        private GpsQuality gpsQuality;
        private TimeSpan latency;
        private bool overrideAccuracy;
        private Length latitudeStdDev;
        private Length longitudeStdDev;
        private Length elevationStdDev;
        private Area latLonCovariance;

        public ConfigureGpsDataProviderViewModel(Models.GpsDataProvider gpsDataProvider)
        {
            // A null model is rejected at once, since UpdateFromModel and every later comparison
            // read from it.
            if (gpsDataProvider == null)
            {
                throw new ArgumentNullException();
            }

            this.gpsDataProvider = gpsDataProvider;

            // Seeds every local field from the model, so the screen opens showing the saved
            // settings.
            UpdateFromModel(gpsDataProvider);
        }

        /// <summary>
        /// Re-queried from the observation service singleton on each read, so the list holds
        /// whatever sources are registered at that moment.
        /// </summary>
        public IEnumerable<DataSource> Geographic2DDataSources => RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>();

        public DataSource Geographic2DDataSource
        {
            get => geographic2DDataSource;
            set
            {
                // The comparison uses the incoming value before the cast, so a source of another
                // observation type passes the test but is stored as null.
                if (geographic2DDataSource != value)
                {
                    geographic2DDataSource = value as DataSource<Geographic2DObservation>;
                    NotifyOfPropertyChange(nameof(Geographic2DDataSource));
                }
            }
        }

        public IEnumerable<DataSource> ElevationDataSources
        {
            get
            {
                return RealTimeObservationService.Instance.AllDataSourcesOfType<ElevationObservation>();

            }
        }

        public DataSource ElevationDataSource
        {
            get => elevationDataSource;
            set
            {
                if (elevationDataSource != value)
                {
                    elevationDataSource = value as DataSource<ElevationObservation>;
                    NotifyOfPropertyChange(nameof(ElevationDataSource));
                }
            }
        }

        /// <summary>
        /// Pairs each quality value with the label the view shows for it; static, so every instance
        /// offers the same list in this order.
        /// </summary>
        public static IEnumerable<Tuple<GpsQuality, string>> GpsQualityOptions
        {
            get
            {
                yield return Tuple.Create(GpsQuality.DataInvalid, "Data Invalid");
                yield return Tuple.Create(GpsQuality.SpsNaturalPositioning, "Natural (10m)");
                yield return Tuple.Create(GpsQuality.SpsDifferentialPositioning, "Differential (3m)");
                yield return Tuple.Create(GpsQuality.SpsMilitaryPositioning, "Military (10m)");
                yield return Tuple.Create(GpsQuality.RtkFixed, "RTK (0.3m)");
                yield return Tuple.Create(GpsQuality.RtkFloat, "Float RTK (10m)");
                yield return Tuple.Create(GpsQuality.Other, "Other (10m)");
            }
        }

        public GpsQuality GpsQuality
        {
            get => gpsQuality;
            set
            {
                if (gpsQuality != value)
                {
                    gpsQuality = value;
                    NotifyOfPropertyChange(nameof(GpsQuality));
                }
            }
        }

        /// <summary>
        /// Exposed as text so the view can edit it directly; the getter formats it with
        /// ToAgeSecondsString(3).
        /// </summary>
        public string Latency
        {
            get => latency.ToAgeSecondsString(3);
            set
            {
                var newLatency = value.ParseStringToTimeSpan();
                // Text that does not parse gives no value and is ignored, leaving the field
                // unchanged and raising no notification. The change test uses the unclamped value,
                // and clamping follows, so an entry above MaxLatency is stored as MaxLatency.
                if (newLatency.HasValue && newLatency != latency)
                {
                    latency = newLatency.Value.Clamp(
                        GpsDataProvider.MinLatancy, 
                        GpsDataProvider.MaxLatency);
                        
                    // Queued rather than raised inline, so the notification arrives after the
                    // binding has finished writing and the view shows the clamped text instead of
                    // what was typed.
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

        /// <summary>
        /// Clamped to MinStdDev..MaxStdDev; because the test compares the unclamped value, typing
        /// past a limit still notifies and the view snaps back to the limit.
        /// </summary>
        public Length LatitudeStdDev
        {
            get => latitudeStdDev;
            set
            {
                if (latitudeStdDev != value)
                {
                    latitudeStdDev = value.Clamp(
                        GpsDataProvider.MinStdDev,
                        GpsDataProvider.MaxStdDev);
                    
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
                        GpsDataProvider.MinStdDev,
                        GpsDataProvider.MaxStdDev);
                    
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => NotifyOfPropertyChange(nameof(LongitudeStdDev))));
                }
            }
        }

        /// <summary>
        /// Covariance has its own range, MinCovariance to MaxCovariance, and is otherwise handled
        /// like the standard deviations.
        /// </summary>
        public Area LatLonCovariance
        {
            get => latLonCovariance;
            set
            {
                if (latLonCovariance != value)
                {
                    latLonCovariance = value.Clamp(
                        GpsDataProvider.MinCovariance, 
                        GpsDataProvider.MaxCovariance);
                    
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
                        GpsDataProvider.MinStdDev,
                        GpsDataProvider.MaxStdDev);
                        
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => NotifyOfPropertyChange(nameof(ElevationStdDev))));
                }
            }
        }

        /// <summary>
        /// Most values go through the setters, so they are clamped and notified. Latency is written
        /// straight to its field and notified synchronously, skipping the text parse. A model value
        /// outside a clamp range is held at the limit, so HasChanges then reports a difference.
        /// </summary>
        public void UpdateFromModel(Models.GpsDataProvider item)
        {
            Geographic2DDataSource = item.Geographic2DDataSource;
            ElevationDataSource = item.ElevationDataSource;
            GpsQuality = item.GpsQuality;
            latency = item.Latency;
            NotifyOfPropertyChange(() => Latency);
            OverrideAccuracy = item.OverrideAccuracy;
            LatitudeStdDev = item.LatitudeStdDev;
            LongitudeStdDev = item.LongitudeStdDev;
            LatLonCovariance = item.LatLonCovariance;
            ElevationStdDev = item.ElevationStdDev;
        }

        /// <summary>
        /// Compares field by field, using the typed data-source fields and the raw latency TimeSpan
        /// rather than its text; any single difference makes the result true.
        /// </summary>
        public override bool HasChanges()
        {
            return
                gpsDataProvider.Geographic2DDataSource != geographic2DDataSource ||
                gpsDataProvider.ElevationDataSource != elevationDataSource ||
                gpsDataProvider.GpsQuality != GpsQuality ||
                gpsDataProvider.Latency != latency ||
                gpsDataProvider.OverrideAccuracy != OverrideAccuracy ||
                gpsDataProvider.LatitudeStdDev != LatitudeStdDev ||
                gpsDataProvider.LongitudeStdDev != LongitudeStdDev ||
                gpsDataProvider.LatLonCovariance != LatLonCovariance ||
                gpsDataProvider.ElevationStdDev != ElevationStdDev;
        }

        /// <summary>
        /// Copies every edited value onto the model in one pass; the clamped values were already
        /// limited when they were entered.
        /// </summary>
        public override void SaveChanges()
        {
            gpsDataProvider.Geographic2DDataSource = geographic2DDataSource;
            gpsDataProvider.ElevationDataSource = elevationDataSource;
            gpsDataProvider.GpsQuality = GpsQuality;
            gpsDataProvider.Latency = latency;
            gpsDataProvider.OverrideAccuracy = OverrideAccuracy;
            gpsDataProvider.LatitudeStdDev = LatitudeStdDev;
            gpsDataProvider.LongitudeStdDev = LongitudeStdDev;
            gpsDataProvider.LatLonCovariance = LatLonCovariance;
            gpsDataProvider.ElevationStdDev = ElevationStdDev;
        }

        public override void RevertChanges()
        {
            // Reloads only when something differs, so an unchanged screen raises no notifications.
            if (HasChanges())
            {
                UpdateFromModel(gpsDataProvider);
            }
        }
    }

}
