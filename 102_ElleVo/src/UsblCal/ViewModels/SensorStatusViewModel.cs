/*
 * Shows the latest position, elevation, heading, pitch/roll and USBL readings and how old they
 * are. Period is set to half a second on the periodic base screen. Each Update polls the data
 * observer, and for every sensor that has delivered data it stores the reading and its system
 * time, then fills the matching SensorStat row. The rows are built once in the constructor, named
 * from the observer, and held in a fixed-order collection. Status properties check the observer's
 * readings directly, while the age properties subtract the stored times from the current system
 * time.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;
using System;

namespace ElleVo.UsblCal.ViewModels
{
    public class SensorStatusViewModel : DispatcherPeriodicScreen
    {
        private readonly IUsblCalDataObserver dataObserver;

        /// <summary>
        /// One row per sensor, filled in place by Update so the bound collection never has to
        /// change.
        /// </summary>
        private SensorStat geoStat;
        private SensorStat elevStat;
        private SensorStat headingStat;
        private SensorStat pitchRollStat;
        private SensorStat usblStat;

        private Geographic2D lastGeographic2D;
        private Angle lastHeading;
        private Angle lastPitch;
        private Angle lastRoll;
        private Length lastElevation;

        private Engineering3D lastUsblEngineering3D;
        private string lastUsblBeaconCode;

        /// <summary>
        /// These stay at TimeSpan.Zero until a sensor first reports, so an age read before then
        /// equals the current system time itself.
        /// </summary>
        private TimeSpan lastPositionSystemTime;
        private TimeSpan lastUsblTime;
        private TimeSpan lastElevationTime;
        private TimeSpan lastHeadingTime;
        private TimeSpan lastPitchRollTime;

        public SensorStatusViewModel(IUsblCalDataObserver dataObserver)
        {
            this.dataObserver = dataObserver;
            // Starts as an empty Engineering3D so LastUsbl can format before the first USBL fix
            // arrives.
            lastUsblEngineering3D = new Engineering3D();
            // Update runs every half second, which is how often ages and rows are refreshed.
            Period = TimeSpan.FromSeconds(0.5);

            geoStat = new SensorStat() { DataSourceName = Geo2DName };
            elevStat = new SensorStat() { DataSourceName = ElevationName };
            headingStat = new SensorStat() { DataSourceName = HeadingName };
            pitchRollStat = new SensorStat() { DataSourceName = PitchRollName };
            usblStat = new SensorStat() { DataSourceName = UsblName };

            // The order here is the display order: position, elevation, heading, pitch/roll, USBL.
            SensorStats = new Caliburn.Micro.BindableCollection<SensorStat>()
            {
                geoStat,
                elevStat,
                headingStat,
                pitchRollStat,
                usblStat,
            };
        }

        public string Geo2DName => dataObserver.Geo2DName;

        public string ElevationName => dataObserver.ElevationName;

        public string HeadingName => dataObserver.HeadingName;

        public string PitchRollName => dataObserver.PitchRollName;

        public string UsblName => dataObserver.UsblName;

        /// <summary>
        /// Position, elevation, heading and pitch/roll count as good only when a reading exists and
        /// is valid. Pitch/roll needs both angles to be valid.
        /// </summary>
        public bool PositionStatus => dataObserver.LastGeographic2d != null && dataObserver.LastGeographic2d.Geographic2D.IsValid;

        /// <summary>
        /// USBL status only checks that a fix exists; there is no validity test.
        /// </summary>
        public bool UsblStatus => dataObserver.LastUsbl != null;

        public bool ElevationStatus => dataObserver.LastElevation != null && dataObserver.LastElevation.Elevation.IsValid;

        public bool PitchRollStatus => dataObserver.LastPitchRoll != null && dataObserver.LastPitchRoll.Pitch.IsValid && dataObserver.LastPitchRoll.Roll.IsValid;

        public bool HeadingStatus => dataObserver.LastHeading != null && dataObserver.LastHeading.Heading.IsValid;

        public Geographic2D LastGeographic2D
        {
            // Falls back to Geographic2D.Invalid before any position is stored.
            get { return lastGeographic2D ?? Geographic2D.Invalid; }
            set
            {
                lastGeographic2D = value;
                NotifyOfPropertyChange(nameof(LastGeographic2D));
            }
        }

        public Angle LastHeading
        {
            get { return lastHeading; }
            set
            {
                lastHeading = value;
                NotifyOfPropertyChange(nameof(LastHeading));
            }
        }

        public Angle LastPitch
        {
            get { return lastPitch; }
            set
            {
                lastPitch = value;
                NotifyOfPropertyChange(nameof(LastPitch));
            }
        }

        public Angle LastRoll
        {
            get { return lastRoll; }
            set
            {
                lastRoll = value;
                NotifyOfPropertyChange(nameof(LastRoll));
            }
        }

        /// <summary>
        /// Derived from LastPitch and LastRoll, for example "P:&lt;pitch&gt; R:&lt;roll&gt;" with
        /// each angle in display format.
        /// </summary>
        public string LastPitchRoll => $"P:{LastPitch.ToDisplayAngleString()} R:{LastRoll.ToDisplayAngleString()}";

        public Length LastElevation
        {
            get { return lastElevation; }
            set
            {
                lastElevation = value;
                NotifyOfPropertyChange(nameof(LastElevation));
            }
        }

        public Engineering3D LastUsblEngineering3D
        {
            get { return lastUsblEngineering3D; }
            set
            {
                lastUsblEngineering3D = value;
                NotifyOfPropertyChange(nameof(LastUsblEngineering3D));
            }
        }

        public string LastUsblBeaconCode
        {
            get { return lastUsblBeaconCode; }
            set
            {
                lastUsblBeaconCode = value;
                NotifyOfPropertyChange(nameof(LastUsblBeaconCode));
            }
        }

        /// <summary>
        /// Reads the field, not the property, and formats the coordinates and the beacon code
        /// separated by a space.
        /// </summary>
        public string LastUsbl => string.Format("{0} {1}", lastUsblEngineering3D, LastUsblBeaconCode);

        /// <summary>
        /// Each age is the current system time minus the stored time of the last reading. For
        /// example, a reading stamped at 100.0 s read at 101.5 s gives 1.5 s.
        /// </summary>
        public TimeSpan? PositionSystemAge => TimeController.SystemNow - lastPositionSystemTime;

        public TimeSpan? UsblAge => TimeController.SystemNow - lastUsblTime;

        public TimeSpan? ElevationAge => TimeController.SystemNow - lastElevationTime;

        public TimeSpan? HeadingAge => TimeController.SystemNow - lastHeadingTime;

        public TimeSpan? PitchRollAge => TimeController.SystemNow - lastPitchRollTime;

        public Caliburn.Micro.BindableCollection<SensorStat> SensorStats { get; set; }

        public override void Update()
        {
            // A sensor with no reading yet is skipped, so its row keeps its previous values and
            // shows no age.
            if (dataObserver.LastGeographic2d != null)
            {
                lastPositionSystemTime = dataObserver.LastGeographic2d.SystemTime;
                // Written to the field directly, so no LastGeographic2D notification is raised
                // here; the blanket notification at the end covers it.
                lastGeographic2D = dataObserver.LastGeographic2d.Geographic2D;

                // The stored time must be set first, because the age is computed from it.
                geoStat.Age = PositionSystemAge.ToAgeSecondsString(1);
                geoStat.LastObservation = lastGeographic2D.ToFormattedString(" ");
                geoStat.Status = PositionStatus;
                // SensorStat's properties do not notify, so Refresh is what makes the row's new
                // values reach the view.
                geoStat.Refresh();
            }

            if (dataObserver.LastElevation != null)
            {
                lastElevationTime = dataObserver.LastElevation.SystemTime;
                LastElevation = dataObserver.LastElevation.Elevation;

                elevStat.Age = ElevationAge.ToAgeSecondsString(1);
                elevStat.LastObservation = LastElevation.ToDisplayElevationString();
                elevStat.Status = ElevationStatus;
                elevStat.Refresh();
            }

            if (dataObserver.LastHeading != null)
            {
                lastHeadingTime = dataObserver.LastHeading.SystemTime;
                LastHeading = dataObserver.LastHeading.Heading;

                headingStat.Age = HeadingAge.ToAgeSecondsString(1);
                headingStat.LastObservation = LastHeading.ToDisplayAngleString();
                headingStat.Status = HeadingStatus;
                headingStat.Refresh();
            }

            if (dataObserver.LastPitchRoll != null)
            {
                lastPitchRollTime = dataObserver.LastPitchRoll.SystemTime;
                LastPitch = dataObserver.LastPitchRoll.Pitch;
                LastRoll = dataObserver.LastPitchRoll.Roll;

                pitchRollStat.Age = PitchRollAge.ToAgeSecondsString(1);
                pitchRollStat.LastObservation = LastPitchRoll;
                pitchRollStat.Status = PitchRollStatus;
                pitchRollStat.Refresh();
            }

            if (dataObserver.LastUsbl != null)
            {
                lastUsblTime = dataObserver.LastUsbl.SystemTime;
                // The observer's separate X, Y and Z values are combined into a new Engineering3D
                // on every tick.
                LastUsblEngineering3D = new Engineering3D(dataObserver.LastUsbl.XValue, dataObserver.LastUsbl.YValue, dataObserver.LastUsbl.ZValue);
                LastUsblBeaconCode = dataObserver.LastUsbl.Code;

                usblStat.Age = UsblAge.ToAgeSecondsString(1);
                usblStat.LastObservation = LastUsblEngineering3D.ToFormattedString(", ");
                usblStat.Status = UsblStatus;
                usblStat.Refresh();
            }

            // Raised on every tick, including ticks where no sensor had data.
            NotifyOfPropertyChange("");
        }
    }
}
