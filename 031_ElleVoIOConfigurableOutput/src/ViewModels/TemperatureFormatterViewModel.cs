/*
 * Edits a temperature formatter, adding the temperature unit to the base format, alignment and max
 * age; Save writes the unit after the base fields.
 */
using System;
using System.Collections.Generic;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.Common.Units;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class TemperatureFormatterViewModel : DataFormatterViewModel
    {
        public TemperatureFormatterViewModel(TemperatureFormatter dataFormatter)
            : base(dataFormatter, TemperatureFormatter.FormatOptions)
        {
            Units = dataFormatter.Units;
        }

        /// <summary>
        /// Casts the formatter passed to the constructor back to its concrete type to reach the
        /// unit field.
        /// </summary>
        private TemperatureFormatter TemperatureDataFormatter => DataFormatter as TemperatureFormatter;

		#region Properties
	    public IEnumerable<Tuple<TemperatureUnit, string, string>> UnitsOptions => Temperature.TemperatureUnitOfMeasureOptions;

	    private TemperatureUnit units;
        public TemperatureUnit Units
        {
            get => units;
            set
            {
                if (value != units)
                {
                    units = value;
                    OnPropertyChanged("Units");
                }
            }
        }
        #endregion

        public override void Save()
        {
            base.Save();
            TemperatureDataFormatter.Units = Units;
        }

	    public override bool CanSave()
	    {
            var canSave = base.CanSave();
            // A unit difference alone makes this true, even when base.CanSave finds no change.
            return (TemperatureDataFormatter.Units != Units) || canSave;
	    }

	    public override void SetDefaults()
	    {
	        Format = "0.000";
	        Alignment = null;
	        // Restores the model's last saved unit, not a fixed default.
	        Units = TemperatureDataFormatter.Units;
	    }
    }
}
