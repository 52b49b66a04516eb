/*
 * Edits a ConductivityFormatter's unit along with the format and alignment handled by the base,
 * which is given the formatter's fixed list of format choices. Units is held here and reaches the
 * model only through Save. CanSave reports a pending change when the base has one or when the held
 * unit differs from the model's.
 */
using ElleVo.Common.Units;
using ElleVo.IO.ConfigurableOutput.Models;

using System.Collections.Generic;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class ConductivityFormatterViewModel : DataFormatterViewModel
    {
        ConductivityUnit units;
        public ConductivityFormatterViewModel(ConductivityFormatter dataFormatter) : base(dataFormatter, ConductivityFormatter.FormatOptions)
        {
            this.Units = dataFormatter.Units;
        }
        ConductivityFormatter ConductivityDataFormatter
        {
            get
            {
                return this.DataFormatter as ConductivityFormatter;
            }
        }
        /// <summary>
        /// Each option pairs a conductivity unit with two strings from Conductivity's shared list,
        /// for binding a unit selector.
        /// </summary>
        public IEnumerable<System.Tuple<ConductivityUnit, string, string>> UnitsOptions
        {
            get
            {
                return Conductivity.ConductivityUnitOfMeasureOptions;
            }
        }
        public ConductivityUnit Units
        {
            get
            {
                return this.units;
            }
            set
            {
                if (value != this.units)
                {
                    this.units = value;
                    OnPropertyChanged(nameof(Units));
                }
            }
        }

        public override void Save()
        {
            base.Save();
            this.ConductivityDataFormatter.Units = this.Units;
        }

        public override bool CanSave()
        {
            var canSave = base.CanSave();
            return !(this.ConductivityDataFormatter.Units == this.Units) || canSave;
        }

        public override void SetDefaults()
        {
            this.Format = "0.000";
            this.Alignment = null;
            // Units are reset to the model's stored value, not to a fixed unit, so only format and
            // alignment take new defaults.
            this.Units = this.ConductivityDataFormatter.Units;
        }
    }
}
