/*
 * Edits an AngularVelocityFormatter's unit along with the format and alignment handled by the
 * base, which is given the formatter's fixed list of format choices. Units is held here and
 * written to the model only by Save. CanSave reports a pending change when the base has one or
 * when the held unit differs from the model's.
 */
using ElleVo.Common.Units;
using ElleVo.IO.ConfigurableOutput.Models;

using System.Collections.Generic;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class AngularVelocityFormatterViewModel : DataFormatterViewModel
    {
        AngularVelocityUnit units;
        public AngularVelocityFormatterViewModel(AngularVelocityFormatter dataFormatter) : base(dataFormatter, AngularVelocityFormatter.FormatOptions)
        {
            this.Units = dataFormatter.Units;
        }

        AngularVelocityFormatter AngularVelocityDataFormatter
        {
            get
            {
                return this.DataFormatter as AngularVelocityFormatter;
            }
        }

        /// <summary>
        /// Each option pairs a unit with two strings from AngularVelocity's shared list, for
        /// binding a unit selector.
        /// </summary>
        public IEnumerable<System.Tuple<AngularVelocityUnit, string, string>> UnitsOptions
        {
            get
            {
                return AngularVelocity.AngularVelocityUnitOfMeasureOptions;
            }
        }
        public AngularVelocityUnit Units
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
            this.AngularVelocityDataFormatter.Units = this.Units;
        }

        public override bool CanSave()
        {
            var canSave = base.CanSave();
            return !(this.AngularVelocityDataFormatter.Units == this.Units) || canSave;
        }

        public override void SetDefaults()
        {
            this.Format = "0.000";
            this.Alignment = null;
            // Units go back to the value already stored on the model rather than to a fixed unit,
            // so only format and alignment get fresh defaults.
            this.Units = this.AngularVelocityDataFormatter.Units;
        }
    }
}
