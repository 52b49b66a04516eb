/*
 * Edits a decode strategy's latency, angle unit and distance unit. The factory uses it for the
 * Trimble S6 and both Topcon strategies. Values are copied from the strategy into local fields,
 * edited through the bound properties, written back by SaveChanges, and reloaded by RevertChanges.
 * The strategy's TotalStationConfiguration must be non-null, since loading, comparing and saving
 * all dereference it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;


namespace ElleVo.IO.TotalStation.ViewModels
{
    class ConfigureS6ViewModel : SaveableScreen
    {
        private readonly TotalStationDecodeStrategy totalStn;
        private TimeSpan latency;
        private LengthUnit distanceUnit;

        public ConfigureS6ViewModel(TotalStationDecodeStrategy totalStn)
            : base(DialogButtons.OK_Cancel)
        {
            // The options are copied into a new collection for binding.
            DistanceUoMOptions = new ObservableCollection<Tuple<LengthUnit, string>>(LengthUnits.LengthUnitOptions);
            this.totalStn = totalStn;
            UpateFromModel();
        }

        #region AutoProperties

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                var timespan = value.ParseStringToTimeSpan();
                if (timespan != null && timespan != latency)
                {
                    // Clamped to the range 0 to 1 second, so "-0.2" becomes zero and "3" becomes
                    // one second.
                    latency = MathHelpers.Clamp(timespan.Value, TimeSpan.Zero, TimeSpan.FromSeconds(1));
                    NotifyOfPropertyChange("Latency");
                }
            }
        }

        public LengthUnit DistanceUnit
        {
            get { return distanceUnit; }
            set
            {
                if (value != distanceUnit)
                {
                    distanceUnit = value;
                    NotifyOfPropertyChange("DistanceUnit");
                }
            }
        }

        public ObservableCollection<Tuple<LengthUnit, string>> DistanceUoMOptions { get; private set; }


        private AngleUoMCode angleUoM;
        public AngleUoMCode AngleUoM
        {
            get { return angleUoM; }
            set
            {
                if (value != angleUoM)
                {
                    angleUoM = value;
                    NotifyOfPropertyChange("AngleUoM");
                }
            }
        }

        /// <summary>
        /// A new three-item sequence is yielded on each enumeration; only these angle units can be
        /// chosen.
        /// </summary>
        public IEnumerable<Tuple<AngleUoMCode, string>> AngleUoMOptions
        {
            get
            {
                yield return Tuple.Create(AngleUoMCode.DegreesDecimal, "Degrees"); // 9102
                yield return Tuple.Create(AngleUoMCode.DegreesDMS, "DMS"); // 9110
                yield return Tuple.Create(AngleUoMCode.Gon, "Gon"); // 9106
            }
        }
        #endregion

        public void UpateFromModel()
        {
            latency = totalStn.Latency;
            // Latency is set through its field, so the change is raised by hand. The two unit
            // setters raise it themselves, and only when the value differs.
            NotifyOfPropertyChange("Latency");

            AngleUoM = totalStn.TotalStationConfiguration.AngleUoMCode;
            DistanceUnit = totalStn.TotalStationConfiguration.DistanceUnit;
        }

        public override bool HasChanges()
        {
            // True when any of the three local values differs from the strategy.
            return !(latency == totalStn.Latency &&
                     AngleUoM == totalStn.TotalStationConfiguration.AngleUoMCode && DistanceUnit == totalStn.TotalStationConfiguration.DistanceUnit
              );
        }

        public override void SaveChanges()
        {
            totalStn.Latency = latency;
            totalStn.TotalStationConfiguration.AngleUoMCode = AngleUoM;
            totalStn.TotalStationConfiguration.DistanceUnit = DistanceUnit;
        }

        public override void RevertChanges()
        {
            UpateFromModel();
        }
    }
}
