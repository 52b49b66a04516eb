/*
 * Holds the state of a satellite fix for a polar sky plot and its status panel. A caller pushes
 * scalar quality and position figures in through the setters. UpdateGPS and UpdateGlonass refill
 * four collections by splitting each constellation's satellites into tracked and not tracked. Only
 * NumSatellitesInView is computed, as the sum of the two constellation counts. Each setter
 * notifies by a string name, so renaming a property means changing the matching string too.
 */
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PolarSatellitePlotViewModel : BindableObject
    {
        #region Fields

        /// <summary>
        /// The numeric, boolean, string and TimeSpan fields start at their language defaults: 0,
        /// false, null and TimeSpan.Zero.
        /// </summary>
        private int numGPSSatellites;
        private int numGlonassSatellites;
        private int numSatellitesUsed;
        private Double pdop;
        private Double hdop;
        private Double vdop;
        private string fixType;
        private Latitude latitude;
        private Longitude longitude;
        private Length sigmaLatitude;
        private Length sigmaLongitude;
        private Length altitude;
        private Length sigmaHeight;
        private bool hdopAccepted;
        private TimeSpan dgpsAge;
        private bool dgpsAgeAccepted;
        private string dgpsRefStationId;
        private bool fixQualityAccepted;
        private TimeSpan latency;
        private Length heightOfGeoid;
        private string fixQuality;
        private Angle trackMadeGood;
        private Speed groundSpeed;

        #endregion

        #region Constructor

        public PolarSatellitePlotViewModel()
        {
            // The four collections are created once here; UpdateGPS and UpdateGlonass clear and
            // refill them rather than replacing them, so bindings keep the same instances.
            TrackedGPSSatellites = new ObservableCollection<SatelliteInfo>();
            TrackedGlonassSatellites = new ObservableCollection<SatelliteInfo>();
            NotTrackedGlonassSatellites = new ObservableCollection<SatelliteInfo>();
            NotTrackedGPSSatellites = new ObservableCollection<SatelliteInfo>();

            // These eight start as Invalid rather than a zero value, so before the first update
            // they do not read as a real zero position, accuracy or speed.
            latitude = Latitude.Invalid;
            longitude = Longitude.Invalid;
            sigmaLatitude = Length.Invalid;
            sigmaLongitude = Length.Invalid;
            altitude = Length.Invalid;
            heightOfGeoid = Length.Invalid;
            trackMadeGood = Angle.Invalid;
            groundSpeed = Speed.Invalid;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Derived only, with no setter; its change notification comes from the NumGPSSatellites
        /// and NumGlonassSatellites setters. For example, 9 GPS and 6 GLONASS satellites give 15.
        /// </summary>
        public int NumSatellitesInView
        {
            get { return NumGPSSatellites + NumGlonassSatellites; }
        }

        public int NumGPSSatellites
        {
            get { return numGPSSatellites; }
            // Neither this setter nor the others in the class check for equality, so assigning the
            // same value still raises a notification.
            set
            {
                numGPSSatellites = value;
                NotifyOfPropertyChange("NumGPSSatellites");
                // Also raised because NumSatellitesInView reads this field; without it, a bound
                // total would go stale.
                NotifyOfPropertyChange("NumSatellitesInView");
            }
        }

        public int NumGlonassSatellites
        {
            get { return numGlonassSatellites; }
            set
            {
                numGlonassSatellites = value;
                NotifyOfPropertyChange("NumGlonassSatellites");
                NotifyOfPropertyChange("NumSatellitesInView");
            }
        }

        public int NumSatellitesUsed
        {
            get { return numSatellitesUsed; }
            set
            {
                numSatellitesUsed = value;
                NotifyOfPropertyChange("NumSatellitesUsed");
            }
        }

        /// <summary>
        /// Dilution-of-precision values are stored as given, with no range check, so NaN or
        /// negative values pass straight through.
        /// </summary>
        public Double Pdop
        {
            get { return pdop; }
            set
            {
                pdop = value;
                NotifyOfPropertyChange("Pdop");
            }
        }

        public Double Hdop
        {
            get { return hdop; }
            set
            {
                hdop = value;
                NotifyOfPropertyChange("Hdop");
            }
        }

        public Double Vdop
        {
            get { return vdop; }
            set
            {
                vdop = value;
                NotifyOfPropertyChange("Vdop");
            }
        }

        public string FixType
        {
            get { return fixType; }
            set
            {
                fixType = value;
                NotifyOfPropertyChange("FixType");
            }
        }

        public Latitude Latitude
        {
            get { return latitude; }
            set
            {
                latitude = value;
                NotifyOfPropertyChange("Latitude");
            }
        }

        public Longitude Longitude
        {
            get { return longitude; }
            set
            {
                longitude = value;
                NotifyOfPropertyChange("Longitude");
            }
        }

        public Length SigmaLatitude
        {
            get { return sigmaLatitude; }
            set
            {
                sigmaLatitude = value;
                NotifyOfPropertyChange("SigmaLatitude");
            }
        }

        public Length SigmaLongitude
        {
            get { return sigmaLongitude; }
            set
            {
                sigmaLongitude = value;
                NotifyOfPropertyChange("SigmaLongitude");
            }
        }

        public Length Altitude
        {
            get { return altitude; }
            set
            {
                altitude = value;
                NotifyOfPropertyChange("Altitude");
            }
        }

        public Length SigmaHeight
        {
            get { return sigmaHeight; }
            set
            {
                sigmaHeight = value;
                NotifyOfPropertyChange("SigmaHeight");
            }
        }

        /// <summary>
        /// HdopAccepted, DgpsAgeAccepted and FixQualityAccepted are plain flags set by the caller;
        /// nothing here checks Hdop, DgpsAge or FixQuality against a limit.
        /// </summary>
        public bool HdopAccepted
        {
            get { return hdopAccepted; }
            set
            {
                hdopAccepted = value;
                NotifyOfPropertyChange("HdopAccepted");
            }
        }

        /// <summary>
        /// Starts as TimeSpan.Zero, as Latency does, because the constructor does not set either of
        /// them.
        /// </summary>
        public TimeSpan DgpsAge
        {
            get { return dgpsAge; }
            set
            {
                dgpsAge = value;
                NotifyOfPropertyChange("DgpsAge");
            }
        }

        public bool DgpsAgeAccepted
        {
            get { return dgpsAgeAccepted; }
            set
            {
                dgpsAgeAccepted = value;
                NotifyOfPropertyChange("DgpsAgeAccepted");
            }
        }

        public string DgpsRefStationId
        {
            get { return dgpsRefStationId; }
            set
            {
                dgpsRefStationId = value;
                NotifyOfPropertyChange("DgpsRefStationId");
            }
        }

        public bool FixQualityAccepted
        {
            get { return fixQualityAccepted; }
            set
            {
                fixQualityAccepted = value;
                NotifyOfPropertyChange("FixQualityAccepted");
            }
        }

        public TimeSpan Latency
        {
            get { return latency; }
            set
            {
                latency = value;
                NotifyOfPropertyChange("Latency");
            }
        }

        public Length HeightOfGeoid
        {
            get { return heightOfGeoid; }
            set
            {
                heightOfGeoid = value;
                NotifyOfPropertyChange("HeightOfGeoid");
            }
        }

        public string FixQuality
        {
            get { return fixQuality; }
            set
            {
                fixQuality = value;
                NotifyOfPropertyChange("FixQuality");
            }
        }

        public Angle TrackMadeGood
        {
            get { return trackMadeGood; }
            set
            {
                trackMadeGood = value;
                NotifyOfPropertyChange("TrackMadeGood");
            }
        }

        public Speed GroundSpeed
        {
            get { return groundSpeed; }
            set
            {
                groundSpeed = value;
                NotifyOfPropertyChange("GroundSpeed");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Replaces the GPS lists with the given snapshot: each item goes to exactly one of the two
        /// collections according to its Tracked flag, in input order. A null list throws at
        /// ToArray, and an empty one leaves both collections empty. This runs on the caller's
        /// thread, whereas PositionComparisonPlotViewModel.UpdateLists marshals its work to the
        /// dispatcher.
        /// </summary>
        public void UpdateGPS(List<SatelliteInfo> items)
        {
            // Both lists are cleared first, so a satellite whose Tracked state changed moves
            // between them rather than appearing twice.
            TrackedGPSSatellites.Clear();
            NotTrackedGPSSatellites.Clear();
            // ToArray copies the list first, so the loop enumerates the copy and reads the
            // caller's list only once.
            foreach (SatelliteInfo item in items.ToArray())
            {
                if (item.Tracked)
                {
                    TrackedGPSSatellites.Add(item);
                }
                else
                {
                    NotTrackedGPSSatellites.Add(item);
                }
            }
        }

        /// <summary>
        /// Same split as UpdateGPS, but for the GLONASS collections; the GPS collections are left
        /// untouched.
        /// </summary>
        public void UpdateGlonass(List<SatelliteInfo> items)
        {
            TrackedGlonassSatellites.Clear();
            NotTrackedGlonassSatellites.Clear();
            foreach (SatelliteInfo item in items.ToArray())
            {
                if (item.Tracked)
                {
                    TrackedGlonassSatellites.Add(item);
                }
                else
                {
                    NotTrackedGlonassSatellites.Add(item);
                }
            }
        }

        #endregion

        #region Children Properties

        /// <summary>
        /// These auto-properties have public setters, and assigning a new collection raises no
        /// change notification, so views bound to the old instance keep showing it.
        /// </summary>
        public ObservableCollection<SatelliteInfo> TrackedGPSSatellites { get; set; }
        public ObservableCollection<SatelliteInfo> TrackedGlonassSatellites { get; set; }
        public ObservableCollection<SatelliteInfo> NotTrackedGPSSatellites { get; set; }
        public ObservableCollection<SatelliteInfo> NotTrackedGlonassSatellites { get; set; }

        #endregion

    }



}
