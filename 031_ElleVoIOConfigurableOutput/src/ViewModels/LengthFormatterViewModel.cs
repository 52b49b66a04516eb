/*
 * Edits a length formatter, adding a length unit to the base fields and a flag that disables the
 * unit choice for some format strings. Save and CanSave extend the base versions with the unit.
 */
using System.Linq;
using System.Collections.ObjectModel;
using ElleVo.Common.Units;
using ElleVo.IO.ConfigurableOutput.Models;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class LengthFormatterViewModel : DataFormatterViewModel
    {
        public LengthFormatterViewModel(LengthFormatter dataFormatter)
            : base(dataFormatter, LengthFormatter.FormatOptions)
        {
            // A copy of the shared unit options, made once for each view model.
            UnitOfMeasureOptions = new ObservableCollection<System.Tuple<LengthUnit, string>>(LengthUnits.LengthUnitOptions);
            LengthUnit = dataFormatter.LengthUnit;
        }

        private LengthFormatter LengthDataFormatter => DataFormatter as LengthFormatter;

        #region Properties

        public ObservableCollection<System.Tuple<LengthUnit, string>> UnitOfMeasureOptions { get; }

        private LengthUnit lengthUnit;
        public LengthUnit LengthUnit
        {
            get => lengthUnit;
            set
            {
                if (value != lengthUnit)
                {
                    lengthUnit = value;
                    RaisePropertyChanged("LengthUnit");
                }
            }
        }

        /// <summary>
        /// False whenever the format string contains a '+'; for example, "0.000" gives true.
        /// </summary>
        public bool IsUoMEnabled => !Format.Contains('+');

        /// <summary>
        /// Overrides the base Format so that a format change also notifies IsUoMEnabled and
        /// LengthUnit, which lets bound controls re-read them. The base constructor assigns Format
        /// through this override.
        /// </summary>
        public override string Format
        {
            get => format;
            set
            {
                if (value != format)
                {
                    format = value;
                    OnPropertyChanged("Format");
                    OnPropertyChanged("IsUoMEnabled");
                    OnPropertyChanged("LengthUnit");
                }
            }
        }
        #endregion

        public override void Save()
        {
            base.Save();
            LengthDataFormatter.LengthUnit = LengthUnit;
        }

	    public override bool CanSave()
	    {
	        var canSave = base.CanSave();
	        return (LengthDataFormatter.LengthUnit != LengthUnit) || canSave;
	    }

	    public override void SetDefaults()
	    {
	        Format = "0.000";
	        Alignment = null;
	        // Restores the unit last saved in the model rather than a fixed unit.
	        LengthUnit = LengthDataFormatter.LengthUnit;
	    }
    }
}
