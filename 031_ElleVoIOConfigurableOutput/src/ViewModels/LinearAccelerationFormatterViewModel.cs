/*
 * Edits a linear acceleration formatter, adding its unit to the base format, alignment and max
 * age. The unit is read from the model at construction and written after the base fields in Save,
 * and a unit difference alone makes CanSave true.
 */
using System;
using System.Collections.Generic;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.Common.Units;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class LinearAccelerationFormatterViewModel : DataFormatterViewModel
    {
        public LinearAccelerationFormatterViewModel(LinearAccelerationFormatter dataFormatter)
            : base(dataFormatter, LinearAccelerationFormatter.FormatOptions)
        {
            Units = dataFormatter.Units;
        }

        /// <summary>
        /// DataFormatter holds the constructor argument, so this cast gives back the
        /// LinearAccelerationFormatter that was passed in.
        /// </summary>
        private LinearAccelerationFormatter LinearAccelerationDataFormatter => DataFormatter as LinearAccelerationFormatter;

	    #region Properties
	    /// <summary>
	    /// The unit options are read from LinearAcceleration on each access.
	    /// </summary>
	    public IEnumerable<Tuple<LinearAccelerationUnit, string, string>> UnitsOptions => LinearAcceleration.LinearAccelerationUnitOfMeasureOptions;

	    private LinearAccelerationUnit units;
        public LinearAccelerationUnit Units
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
            LinearAccelerationDataFormatter.Units = Units;
        }

	    public override bool CanSave()
	    {
            var canSave = base.CanSave();
            return (LinearAccelerationDataFormatter.Units != Units) || canSave;
	    }

	    public override void SetDefaults()
	    {
	        Format = "0.000";
	        Alignment = null;
	        // Defaults restore the model's last saved unit rather than a fixed one.
	        Units = LinearAccelerationDataFormatter.Units;
	    }
    }
}
