/*
 * Presents USBL fixes, algorithm status, the filter of the watched beacon and a beacon list for
 * the INS. The Update overloads turn decoded sentences or the shared InsState into display
 * strings, and the setters notify only on change. CheckData needs InsDevice set first. It rebuilds
 * the beacon list on the UI thread whenever the number of beacons the state reports differs from
 * the list's count.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class UsblViewModel : BindableObject
    {
        private IxBlueIns insDevice;

        private UsblBeaconViewModel selectedBeacon;

        private string filter;
        private string status;
        private string lat;
        private string lon;
        private string height;
        private string usblBeacon;
        private string beaconCode;
        private string validityTime;

        public UsblViewModel()
        {
            AvailableBeacons = new ObservableCollection<UsblBeaconViewModel>();
        }

        /// <summary>
        /// Set without a change notification. Until it is set, CheckData does nothing.
        /// </summary>
        public IxBlueIns InsDevice
        {
            get => insDevice;
            set => insDevice = value;
        }

        /// <summary>
        /// Its contents are replaced only inside the dispatcher call in CheckData, because the
        /// collection is bound to the UI.
        /// </summary>
        public ObservableCollection<UsblBeaconViewModel> AvailableBeacons { get; set; }

        public UsblBeaconViewModel SelectedBeacon
        {
            get => selectedBeacon;
            set
            {
                selectedBeacon = value;
                NotifyOfPropertyChange(nameof(SelectedBeacon));
            }
        }

        public string Filter
        {
            get => filter;
            private set
            {
                if (filter != value)
                {
                    filter = value;
                    NotifyOfPropertyChange(nameof(Filter));
                }
            }
        }

        public string Status
        {
            get => status;
            private set
            {
                if (status != value)
                {
                    status = value;
                    NotifyOfPropertyChange(nameof(Status));
                }
            }
        }

        public string Lat
        {
            get => lat;
            private set
            {
                if (lat != value)
                {
                    lat = value;
                    NotifyOfPropertyChange(nameof(Lat));
                }
            }
        }

        public string Lon
        {
            get => lon;
            private set
            {
                if (lon != value)
                {
                    lon = value;
                    NotifyOfPropertyChange(nameof(Lon));
                }
            }
        }

        public string Height
        {
            get => height;
            private set
            {
                if (height != value)
                {
                    height = value;
                    NotifyOfPropertyChange(nameof(Height));
                }
            }
        }

        public string UsblBeacon
        {
            get => usblBeacon;
            private set
            {
                if (usblBeacon != value)
                {
                    usblBeacon = value;
                    NotifyOfPropertyChange(nameof(UsblBeacon));
                }
            }
        }

        public string BeaconCode
        {
            get => beaconCode;
            private set
            {
                if (beaconCode != value)
                {
                    beaconCode = value;
                    NotifyOfPropertyChange(nameof(BeaconCode));
                }
            }
        }

        public string ValidityTime
        {
            get => validityTime;
            private set
            {
                if (validityTime != value)
                {
                    validityTime = value;
                    NotifyOfPropertyChange(nameof(ValidityTime));
                }
            }
        }

        /// <summary>
        /// After a rebuild the list holds one entry per UsblBeacon enum value, not the count the
        /// state reports. Whenever those two numbers differ, the comparison stays unequal and each
        /// call rebuilds the list again.
        /// </summary>
        public void CheckData()
        {
            if (insDevice is not null)
            {
                var insState = insDevice.IxBlueInsDecodeStrategy.InsState;
                if (insState.NumberOfUsblBeacons() != AvailableBeacons.Count)
                {
                    // Invoke blocks the calling thread until the UI thread has rebuilt the
                    // collection. That matters because an ObservableCollection bound to the view
                    // is changed here.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        AvailableBeacons.Clear();

                        var watchedUsblBeacon = insState.WatchedUsblBeacon();

                        foreach (UsblBeacon beacon in Enum.GetValues(typeof(UsblBeacon)))
                        {
                            // Each beacon view model is flagged if it is the watched beacon, and
                            // that entry becomes the selection. If no beacon matches,
                            // SelectedBeacon keeps its previous value even though the list was
                            // cleared.
                            var beaconVm = new UsblBeaconViewModel(beacon, insState, beacon == watchedUsblBeacon);
                            AvailableBeacons.Add(beaconVm);
                            if (beacon == watchedUsblBeacon)
                            {
                                SelectedBeacon = beaconVm;
                            }
                        }
                    });
                }
            }
        }

        public void Update(IxSeaUsblDataSentence usblDs)
        {
            if (usblDs is null)
            {
                return;
            }

            // Each field is stored as text. Because the setters compare strings, a fix with
            // unchanged values raises no notification.
            Lat = usblDs.WorkingGeographic2D.Lat.ToString();
            Lon = usblDs.WorkingGeographic2D.Lon.ToString();
            Height = usblDs.Height.ToString();
            UsblBeacon = usblDs.UsblBeacon.ToString();
            BeaconCode = usblDs.BeaconCode;
            ValidityTime = usblDs.ValidityTime.ToTimeUserString();
        }

        /// <summary>
        /// Builds Status by appending one label per set LsbStatus bit, in a fixed order. For
        /// example, RECEIVED plus VALID gives "USBL Received Valid". With none of the four bits
        /// set, Status becomes an empty string.
        /// </summary>
        public void Update(AlgorithmStatusDataSentence algSentence)
        {
            if (algSentence is null)
            {
                return;
            }

            string state = string.Empty;
            if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.USBL_WAITING))
            {
                state += "USBL Waiting";
            }

            if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.USBL_RECEIVED))
            {
                state += "USBL Received";
            }

            if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.USBL_VALID))
            {
                state += " Valid";
            }

            if (algSentence.LsbStatus.HasFlag(AlgorithmStatusDataSentence.LsbBits.USBL_REJECTED))
            {
                state += " Rejected";
            }

            Status = state;
        }

        /// <summary>
        /// The filter text changes only when a watch sentence exists and a filter sentence for the
        /// watched beacon has been received; otherwise the previous text stays.
        /// </summary>
        public void Update(InsState insState)
        {
            if (insState.UsblBeaconWatchSentence is not null)
            {
                var currentBeacon = insState.UsblBeaconWatchSentence.UsblBeacon;

                if (insState.UsblFilterSentences.TryGetValue(currentBeacon, out var usblFilter))
                {
                    Filter = usblFilter.Filter.ToString();
                }
            }
        }
    }
}
