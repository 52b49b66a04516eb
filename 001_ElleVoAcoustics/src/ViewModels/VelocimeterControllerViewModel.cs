/*
 * Drives a live sound-velocity panel for a VelocimeterController: it chooses and exposes the speed
 * data source, shows the latest reading and feeds a time-series chart. Observation events only
 * append to a pending list under syncLock. The periodic UpdateData drains that list into the chart
 * history and refreshes the status flags. Device-controller events keep the source list and
 * selection current. Controller Changed events mark the view model dirty until NotifySaved is
 * called. OnDispose detaches the four handlers attached in the constructor.
 */
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Events;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.IODevice.Events;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Acoustics.ViewModels
{
    public class VelocimeterControllerViewModel : RealTimeUIViewModelBase
    {
        private const int MaxHistoryCount = 100;
        /// <summary>
        /// Shared lock that keeps the observation handler and the chart update in UpdateData from
        /// touching newObservations at the same time.
        /// </summary>
        private object syncLock;
        private VelocimeterController velocimeterController;
        private IDeviceController deviceController;
        private bool isCommsOpen;
        private bool isIoOk;
        private string soundVelocity;

        // real time chart stuff
        private List<SpeedObservation> newObservations;
        private SpeedObservation lastObservation;
        private AddRangeObservableCollection<TimeSeriesItem> dataHistory;
        private SimpleTimeSeriesData timeSeriesData;
        private SimpleTimeSeriesDataViewModel timeSeriesDataVM;

        // edit all functions
        private bool changed;

        public VelocimeterControllerViewModel(VelocimeterController velocimeterController)
        {
            syncLock = new object();

            this.velocimeterController = velocimeterController;
            this.velocimeterController.NewObservation += OnNewObservation;
            this.velocimeterController.Changed += VelocimeterControllerChanged;

            SoundVelocity = string.Empty;
            newObservations = new List<SpeedObservation>();
            dataHistory = new AddRangeObservableCollection<TimeSeriesItem>(MaxHistoryCount);
            timeSeriesData = new SimpleTimeSeriesData()
            {
                SeriesData = dataHistory
            };
            timeSeriesDataVM = new SimpleTimeSeriesDataViewModel(timeSeriesData)
            {
                IsYAxisInvertered = true
            };

            deviceController = IoC.Get<IDeviceController>();
            deviceController.CollectionChanged += DeviceCollectionsChanged;
            deviceController.DeviceModified += DeviceModified;

            // A source already held by the controller is kept; only when there is none is the
            // first speed source by name chosen, which may itself be null if none exist.
            if (VelocimeterDataSource == null)
            {
                VelocimeterDataSource = SoundVelocitySourceItems.FirstOrDefault();
            }

            // Called last, after the collections, chart objects and event subscriptions have been
            // created.
            Start(interval: 250);
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            deviceController.CollectionChanged -= DeviceCollectionsChanged;
            deviceController.DeviceModified -= DeviceModified;
            velocimeterController.NewObservation -= OnNewObservation;
            velocimeterController.Changed -= VelocimeterControllerChanged;
        }

        public bool IsCommsOpen
        {
            get => isCommsOpen;
            set
            {
                if (isCommsOpen != value)
                {
                    isCommsOpen = value;
                    RaisePropertyChanged("IsCommsOpen");
                }
            }
        }

        public bool IsIoOk
        {
            get => isIoOk;
            set
            {
                if (isIoOk != value)
                {
                    isIoOk = value;
                    RaisePropertyChanged("IsIoOk");
                }
            }
        }

        public string SoundVelocity
        {

            get => soundVelocity;
            set
            {
                // There is no equality check, so every assignment, including the one each
                // UpdateData pass makes, raises a change notification.
                soundVelocity = value;
                RaisePropertyChanged("SoundVelocity");
            }
        }
        public IEnumerable<DataSource> SoundVelocitySourceItems
        {
            // Recomputed on every read from the observation service: only sources producing
            // SpeedObservation, ordered by name.
            get => RealTimeObservationService.Instance
                .Where(d => d.ObservationType == typeof(SpeedObservation))
                .OrderBy(i => i.Name);
        }
        public DataSource VelocimeterDataSource
        {
            get => velocimeterController.VelocimeterDataSource;

            set
            {
                if (value != velocimeterController.VelocimeterDataSource)
                {
                    // The value is cast with as, so a DataSource not typed for SpeedObservation
                    // reaches the controller as null.
                    velocimeterController.VelocimeterDataSource = value as DataSource<SpeedObservation>;
                    velocimeterController.NotifyChanged();
                }
            }
        }

        public SimpleTimeSeriesDataViewModel TimeSeriesDataVM
        {
            get => timeSeriesDataVM;
            private set
            {
                if (value != timeSeriesDataVM)
                {
                    timeSeriesDataVM = value;
                    RaisePropertyChanged("TimeSeriesDataVM");
                }
            }
        }

        private void OnNewObservation(object sender, EventArgs<SpeedObservation> e)
        {
            // Only queues the reading under the lock; the chart collection is touched later, in
            // UpdateData.
            lock (syncLock)
            {
                newObservations.Add(e.Value);
                lastObservation = e.Value;
            }
        }

        private void DeviceCollectionsChanged(object sender, DeviceCollectionChangedEventArgs e)
        {
            // Auto-selection happens only while no source is chosen. A device whose own source, or
            // first child source, produces speed observations triggers it. The pick is the last
            // entry of the name-sorted list, which need not be the device just added.
            if (e.Device != null &&
                e.Device.DataSource != null &&
                VelocimeterDataSource == null)
            {
                if (e.Device.DataSource.ObservationType == typeof(SpeedObservation))
                {
                    VelocimeterDataSource = SoundVelocitySourceItems.LastOrDefault();
                }
                else if (e.Device.DataSource.Children.Any())
                {
                    if (e.Device.DataSource.Children.First().ObservationType == typeof(SpeedObservation))
                    {
                        VelocimeterDataSource = SoundVelocitySourceItems.LastOrDefault();
                    }
                }
            }
            // Raised on every collection change, whether or not a selection was made above.
            RaisePropertyChanged("SoundVelocitySourceItems");
        }

        private void DeviceModified(object sender, EventArgs e)
        {
            RaisePropertyChanged("VelocimeterDataSource");
            RaisePropertyChanged("SoundVelocitySourceItems");
        }

        private void VelocimeterControllerChanged(object sender, EventArgs e)
        {
            // An empty property name tells bindings that every property may have changed.
            OnPropertyChanged(string.Empty);
            changed = true;
        }

        /// <summary>
        /// Stays true after any controller Changed event until a caller invokes NotifySaved.
        /// </summary>
        public bool Changed => changed;

        public void NotifySaved()
        {
            changed = false;
        }

        // watch this one - there have been a few threading issues
        // that refresh updates list views
        protected override void UpdateData()
        {
            // Shows "--" and marks I/O as not OK when there is no reading yet or the last one is
            // more than 10 seconds old; for example, a reading 12 seconds old gives "--".
            if (lastObservation == null || lastObservation.Age > TimeSpan.FromSeconds(10))
            {
                IsIoOk = false;
                SoundVelocity = "--";
            }
            else
            {
                SoundVelocity = lastObservation.Speed.ToSoundVelocityDisplayString();
                IsIoOk = true;
            }

            // Reflects only whether a source is selected, not whether data is arriving.
            IsCommsOpen = VelocimeterDataSource != null;

            // update the chart
            lock (syncLock)
            {
                // This query is deferred: AddRange enumerates it inside the lock and before Clear.
                // Clearing first would add nothing to the chart.
                var items = newObservations.Select(o => new TimeSeriesItem()
                {
                    TimeStamp = o.UtcTime.ToDisplayKind(),
                    Value = o.Speed.Value
                });

                dataHistory.AddRange(items);
                // The axis range spans the whole history. The empty case is skipped because Min
                // and Max throw on an empty DateTime sequence.
                if (dataHistory.Count() > 0)
                {
                    TimeSeriesDataVM.MinimumDateTime = dataHistory.Select(s => s.TimeStamp).Min();
                    TimeSeriesDataVM.MaximumDateTime = dataHistory.Select(s => s.TimeStamp).Max();
                }
                // Clearing after the copy means each observation reaches the chart once.
                newObservations.Clear();
            }
        }
    }
}
