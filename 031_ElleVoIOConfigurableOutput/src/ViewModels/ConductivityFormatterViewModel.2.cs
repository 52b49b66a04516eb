/*
 * Edits a conductivity formatter. The base class handles format, alignment and max age, and this
 * class adds the conductivity unit. Units is copied from the model at construction, written back
 * in Save after the base fields, and a unit difference alone makes CanSave true.
 */
using System;
using System.Collections.Generic;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.Common.Units;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class ConductivityFormatterViewModel : DataFormatterViewModel
    {
        public ConductivityFormatterViewModel(ConductivityFormatter dataFormatter)
            : base(dataFormatter, ConductivityFormatter.FormatOptions)
        {
            Units = dataFormatter.Units;
        }

        /// <summary>
        /// DataFormatter holds the constructor argument, so this cast gives back the
        /// ConductivityFormatter that was passed in.
        /// </summary>
        private ConductivityFormatter Formatter => DataFormatter as ConductivityFormatter;
		
		#region Properties
	    public IEnumerable<Tuple<ConductivityUnit, string, string>> UnitsOptions => Conductivity.ConductivityUnitOfMeasureOptions;

	    private ConductivityUnit units;
        public ConductivityUnit Units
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
            Formatter.Units = Units;
        }

	    public override bool CanSave()
	    {
            var canSave = base.CanSave();
            return (Formatter.Units != Units) || canSave;
	    }

	    public override void SetDefaults()
	    {
	        Format = "0.000";
	        Alignment = null;
	        // Defaults restore the unit last saved in the model, not a fixed unit.
	        Units = Formatter.Units;
	    }
    }
}
