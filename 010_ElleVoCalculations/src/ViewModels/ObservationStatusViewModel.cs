/*
 * Holds display state for a single USBL observation as bindable properties that raise change
 * notifications through ViewModelBase. Each setter stores the value and notifies only when it
 * differs from the current one, so writing the same value again stays silent. Update is the one
 * method that fills values from an observation. It marks the row active and valid at priority 1,
 * takes its UTC time and age from the observation's system timestamp, and formats the distance
 * strings. ObsType, Name, Delta and ProviderId are left for callers to set.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using System;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.ViewModels
{
    public class ObservationStatusViewModel : ViewModelBase
    {
        public ObservationStatusViewModel()
        { }

        /// <summary>
        /// Plain auto-property with no change notification, so bound views do not refresh when it
        /// is reassigned.
        /// </summary>
        public Guid ProviderId { get; set; }

        private string obsType;
        public string ObsType
        {
            get { return obsType; }
            set
            {
                if (value != obsType)
                {
                    obsType = value;
                    OnPropertyChanged("ObsType");
                }
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private int priorityIndex;
        public int PriorityIndex
        {
            get { return priorityIndex; }
            set
            {
                if (value != priorityIndex)
                {
                    priorityIndex = value;
                    OnPropertyChanged("PriorityIndex");
                }
            }
        }

        private bool isActive;
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (value != isActive)
                {
                    isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        private bool isValid;
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                if (value != isValid)
                {
                    isValid = value;
                    OnPropertyChanged("IsValid");
                }
            }
        }

        private DateTime utcTime;
        public DateTime UtcTime
        {
            get { return utcTime; }
            set
            {
                if (value != utcTime)
                {
                    utcTime = value;
                    OnPropertyChanged("UtcTime");
                }
            }
        }

        private TimeSpan age;
        public TimeSpan Age
        {
            get { return age; }
            set
            {
                if (value != age)
                {
                    age = value;
                    OnPropertyChanged("Age");
                }
            }
        }

        private string observed;
        public string Observed
        {
            get { return observed; }
            set
            {
                if (value != observed)
                {
                    observed = value;
                    OnPropertyChanged("Observed");
                }
            }
        }

        private string corrected;
        public string Corrected
        {
            get { return corrected; }
            set
            {
                if (value != corrected)
                {
                    corrected = value;
                    OnPropertyChanged("Corrected");
                }
            }
        }

        private string delta;
        public string Delta
        {
            get { return delta; }
            set
            {
                if (value != delta)
                {
                    delta = value;
                    OnPropertyChanged("Delta");
                }
            }
        }


        /// <summary>
        /// A null observation leaves every property as it was. Any exception inside is swallowed,
        /// so properties assigned before the failing step keep their new values and later ones keep
        /// their old values. For example, if the time conversion throws, PriorityIndex, IsValid and
        /// IsActive are already set but UtcTime, Age, Observed and Corrected are not.
        /// </summary>
        public void Update(UsblObservation current)
        {
            if (current == null)
                return;

            try
            {
                PriorityIndex = 1;
                IsValid = true;
                IsActive = true;

                UtcTime = TimeController.UtcFromSystem(current.SystemTime);
                // Age is taken from the system clock minus the observation's system time, so it
                // does not depend on the UtcTime conversion above.
                Age = TimeController.SystemNow - current.SystemTime;

                // Observed always shows the formatted invalid length; only Corrected carries a
                // value from the observation, its XValue.
                Observed = Length.Invalid.ToDistanceString();
                Corrected = current.XValue.ToDistanceString();
            }
            catch
            { }
        }
    }
}
