/*
 * Binding wrapper for a single TimeReferenceConfig. Name and Time read and write the wrapped
 * object directly, so edits land in whichever list holds that config. Each setter notifies only
 * when the value actually changes.
 */
using System;
using Caliburn.Micro;
using ElleVo.Calculations.PredictedPosition.Models;

namespace ElleVo.Calculations.PredictedPosition.ViewModels
{
    internal class TimeReferenceConfigViewModel : PropertyChangedBase
    {
        public TimeReferenceConfigViewModel(TimeReferenceConfig config)
        {
            this.Config = config;
        }

        /// <summary>
        /// This is the same instance passed in, and TimeReferenceConfigsViewModel uses it to remove
        /// the entry from its backing list.
        /// </summary>
        public TimeReferenceConfig Config { get; }

        public String Name
        {
            get => this.Config.Name;
            set
            {
                if (this.Config.Name == value) { return; }
                this.Config.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public TimeSpan Time
        {
            get => this.Config.Time;
            set
            {
                if (this.Config.Time == value) { return; }
                this.Config.Time = value;
                NotifyOfPropertyChange(nameof(Time));
            }
        }
    }
}
