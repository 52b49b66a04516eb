/*
 * Editors for number-valued output fields, one per kind of quantity, each built on
 * DataFormatterViewModel. Each takes its starting state from a formatter, holds edits in its own
 * properties, and writes them back only in Save, which calls the base Save first. The unit-bearing
 * editors also copy the selected unit, offer the quantity type's unit list, and report a pending
 * change from CanSave when the unit differs from the formatter's. The plain double and integer
 * editors have no unit and expose IsUoMEnabled as false.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.IO.ConfigurableOutput.Models;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class AngularAccelerationFormatterViewModel : DataFormatterViewModel
    {
        private AngularAccelerationUnit units;

        /// <summary>
        /// Passes the quantity's format choices to the base and seeds Units from the formatter, so
        /// a new editor starts with no pending unit change.
        /// </summary>
        public AngularAccelerationFormatterViewModel(AngularAccelerationFormatter dataFormatter) : base(dataFormatter, AngularAccelerationFormatter.FormatOptions)
        {
            Units = dataFormatter.Units;
        }

        /// <summary>
        /// Typed view of the formatter held by the base, used to read and write its unit.
        /// </summary>
        private AngularAccelerationFormatter AngularAccelerationDataFormatter => DataFormatter as AngularAccelerationFormatter;

        /// <summary>
        /// Unit choices come from the AngularAcceleration type, each a unit paired with two
        /// strings.
        /// </summary>
        public IEnumerable<Tuple<AngularAccelerationUnit, string, string>> UnitsOptions
        {
            get { return AngularAcceleration.AngularAccelerationUnitOfMeasureOptions; }
        }

        public AngularAccelerationUnit Units
        {
            get { return units; }
            set
            {
                // Equal values raise no notice.
                if (value != units)
                {
                    units = value;
                    OnPropertyChanged(nameof(Units));
                }
            }
        }

        public override void Save()
        {
            // Base fields are written first, then the unit.
            base.Save();

            AngularAccelerationDataFormatter.Units = Units;
        }

        public override bool CanSave()
        {
            var r = base.CanSave();
            // The non-short-circuit | still evaluates base.CanSave first; the result is true when
            // the base reports a change or the formatter's unit differs from Units, so a changed
            // unit alone makes it true even when the base reports false.
            return !(AngularAccelerationDataFormatter.Units == Units) | r;
        }

        public override void SetDefaults()
        {
            // Format and alignment go to fixed defaults, but the unit is restored from the
            // formatter rather than set to a fixed unit, so after SetDefaults the unit part of
            // CanSave is false.
            Format = "0.000";
            Alignment = default;
            Units = AngularAccelerationDataFormatter.Units;
        }
    }

    public class DensityFormatterViewModel : DataFormatterViewModel
    {
        private DensityUnit units;

        /// <summary>
        /// Same construction as the other unit editors: density format choices go to the base and
        /// Units starts at the formatter's unit.
        /// </summary>
        public DensityFormatterViewModel(DensityFormatter dataFormatter) : base(dataFormatter, DensityFormatter.FormatOptions)
        {
            Units = dataFormatter.Units;
        }

        private DensityFormatter DensityDataFormatter => DataFormatter as DensityFormatter;

        public IEnumerable<Tuple<DensityUnit, string, string>> UnitsOptions
        {
            get { return Density.DensityUnitOfMeasureOptions; }
        }

        public DensityUnit Units
        {
            get { return units; }
            set
            {
                if (value != units)
                {
                    units = value;
                    OnPropertyChanged(nameof(Units));
                }
            }
        }

        public override void Save()
        {
            base.Save();

            DensityDataFormatter.Units = Units;
        }

        public override bool CanSave()
        {
            var r = base.CanSave();
            // True when the base has a change or the density unit differs from the formatter's.
            return !(DensityDataFormatter.Units == Units) | r;
        }

        public override void SetDefaults()
        {
            Format = "0.000";
            Alignment = default;
            Units = DensityDataFormatter.Units;
        }
    }

    public class ForceFormatterViewModel : DataFormatterViewModel
    {
        private ForceUnit units;

        /// <summary>
        /// Force format choices go to the base; Units starts at the formatter's unit, so no unit
        /// change is pending.
        /// </summary>
        public ForceFormatterViewModel(ForceFormatter dataFormatter) : base(dataFormatter, ForceFormatter.FormatOptions)
        {
            Units = dataFormatter.Units;
        }

        private ForceFormatter ForceDataFormatter => DataFormatter as ForceFormatter;

        public IEnumerable<Tuple<ForceUnit, string, string>> UnitsOptions
        {
            get { return Force.ForceUnitOfMeasureOptions; }
        }

        public ForceUnit Units
        {
            get { return units; }
            set
            {
                if (value != units)
                {
                    units = value;
                    OnPropertyChanged(nameof(Units));
                }
            }
        }

        public override void Save()
        {
            base.Save();

            ForceDataFormatter.Units = Units;
        }

        public override bool CanSave()
        {
            var r = base.CanSave();
            return !(ForceDataFormatter.Units == Units) | r;
        }

        public override void SetDefaults()
        {
            Format = "0.000";
            Alignment = default;
            // Restores the formatter's unit, undoing any unsaved unit choice.
            Units = ForceDataFormatter.Units;
        }
    }

    public class MagneticFieldFormatterViewModel : DataFormatterViewModel
    {
        private MagneticFieldUnit units;

        public MagneticFieldFormatterViewModel(MagneticFieldFormatter dataFormatter) : base(dataFormatter, MagneticFieldFormatter.FormatOptions)
        {
            // Magnetic-field format choices go to the base; Units starts at the formatter's unit.
            Units = dataFormatter.Units;
        }

        private MagneticFieldFormatter MagneticFieldDataFormatter => DataFormatter as MagneticFieldFormatter;

        public IEnumerable<Tuple<MagneticFieldUnit, string, string>> UnitsOptions
        {
            get { return MagneticField.MagneticFieldUnitOfMeasureOptions; }
        }

        public MagneticFieldUnit Units
        {
            get { return units; }
            set
            {
                if (value != units)
                {
                    units = value;
                    OnPropertyChanged(nameof(Units));
                }
            }
        }

        public override void Save()
        {
            base.Save();

            MagneticFieldDataFormatter.Units = Units;
        }

        public override bool CanSave()
        {
            var r = base.CanSave();
            // True when the base has a change or the magnetic-field unit differs from the
            // formatter's.
            return !(MagneticFieldDataFormatter.Units == Units) | r;
        }

        public override void SetDefaults()
        {
            Format = "0.000";
            Alignment = default;
            Units = MagneticFieldDataFormatter.Units;
        }
    }

    public class OutputDoubleFormatterViewModel : DataFormatterViewModel
    {
        /// <summary>
        /// Fixed false: this formatter has no unit of measure to choose.
        /// </summary>
        public bool IsUoMEnabled => false;

        public OutputDoubleFormatterViewModel(OutputDoubleFormatter dataFormatter) : base(dataFormatter, OutputDoubleFormatter.FormatOptions)
        {

        }

        /// <summary>
        /// Overrides only to call the base; there is no unit to write back.
        /// </summary>
        public override void Save()
        {
            base.Save();
        }

        public override void SetDefaults()
        {
            // Defaults touch only format and alignment, as there is no unit.
            Format = "0.000";
            Alignment = default;
        }
    }

    public class OutputIntFormatterViewModel : DataFormatterViewModel
    {
        public bool IsUoMEnabled => false;

        /// <summary>
        /// Passes an empty list of format choices, so the base has none to offer for integers.
        /// </summary>
        public OutputIntFormatterViewModel(OutputIntFormatter dataFormatter) : base(dataFormatter, Array.Empty<string>())
        {

        }

        public override void SetDefaults()
        {
            // Only alignment is reset; Format keeps its current value.
            Alignment = default;
        }
    }

    public class PressureFormatterViewModel : DataFormatterViewModel
    {
        private PressureUnit units;

        public PressureFormatterViewModel(PressureFormatter dataFormatter) : base(dataFormatter, PressureFormatter.FormatOptions)
        {
            // Pressure format choices go to the base; Units starts at the formatter's unit.
            Units = dataFormatter.Units;
        }

        private PressureFormatter PressureDataFormatter => DataFormatter as PressureFormatter;

        public IEnumerable<Tuple<PressureUnit, string, string>> UnitsOptions
        {
            get { return Pressure.PressureUnitOfMeasureOptions; }
        }

        public PressureUnit Units
        {
            get { return units; }
            set
            {
                if (value != units)
                {
                    units = value;
                    OnPropertyChanged(nameof(Units));
                }
            }
        }

        public override void Save()
        {
            base.Save();

            PressureDataFormatter.Units = Units;
        }

        public override bool CanSave()
        {
            var r = base.CanSave();
            // True when the base has a change or the pressure unit differs from the formatter's.
            return !(PressureDataFormatter.Units == Units) | r;
        }

        public override void SetDefaults()
        {
            Format = "0.000";
            Alignment = default;
            Units = PressureDataFormatter.Units;
        }
    }

    public class SpeedFormatterViewModel : DataFormatterViewModel
    {
        private SpeedUnit units;

        public SpeedFormatterViewModel(SpeedFormatter dataFormatter) : base(dataFormatter, SpeedFormatter.FormatOptions)
        {
            // Speed format choices go to the base; Units starts at the formatter's unit.
            Units = dataFormatter.Units;
        }

        private SpeedFormatter SpeedDataFormatter => DataFormatter as SpeedFormatter;

        public IEnumerable<Tuple<SpeedUnit, string, string>> UnitsOptions
        {
            get { return Speed.SpeedUnitOfMeasureOptions; }
        }

        public SpeedUnit Units
        {
            get { return units; }
            set
            {
                if (value != units)
                {
                    units = value;
                    OnPropertyChanged(nameof(Units));
                }
            }
        }

        public override void Save()
        {
            base.Save();

            SpeedDataFormatter.Units = Units;
        }

        public override bool CanSave()
        {
            var r = base.CanSave();
            // True when the base has a change or the speed unit differs from the formatter's.
            return !(SpeedDataFormatter.Units == Units) | r;
        }

        public override void SetDefaults()
        {
            Format = "0.000";
            Alignment = default;
            // Restores the formatter's speed unit rather than a fixed one.
            Units = SpeedDataFormatter.Units;
        }
    }
}
