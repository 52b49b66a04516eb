/*
 * Edits an AngleFormatter through a chosen angle unit and format string, keeping both in the view
 * model until Save writes them back. Choosing a unit refills the format choices and resets the
 * format to that unit's default. The constructor and SetDefaults therefore assign Format after
 * Unit, so their own value is the one that stays.
 */
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.IO.ConfigurableOutput.Models;


namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class AngleFormatterViewModel : DataFormatterViewModel
    {
        Unit unit;
        public AngleFormatterViewModel(AngleFormatter dataFormatter) : base(dataFormatter)
        {
            UnitOptions = new BindableCollection<Unit>(UnitConverter.GetUnits(typeof(Angle)));
            Unit = AngleUnits.GetUnit(dataFormatter.Units);
            Format = dataFormatter.Format;
        }
        AngleFormatter AngleFormatter
        {
            get
            {
                return this.DataFormatter as AngleFormatter;
            }
        }
        public BindableCollection<Unit> UnitOptions { get; }
        public Unit Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
                // This runs on every assignment, even of the same unit, so any earlier format
                // choice is replaced.
                FormatOptions.Clear();
                FormatOptions.AddRange(UnitConverter.GetUnitStringFormats(typeof(Angle), unit));
                Format = UnitConverter.GetUnitStringFormat(typeof(Angle), unit);
                RaisePropertyChanged(nameof(Unit));
            }
        }

        public override void SetDefaults()
        {
            Unit = AngleUnits.DecimalDegrees;
            Format = "d.dd";
            Alignment = null;
        }

        public override void Save()
        {
            base.Save();
            // The model stores the unit as an AngleUnit enum, taken from the selected Unit's
            // numeric Code.
            AngleFormatter.Units = (AngleUnit)Unit.Code;
        }

        public override bool CanSave()
        {
            return base.CanSave() || AngleFormatter.Units != (AngleUnit)Unit.Code;
        }
    }
}
