/*
 * Edits the unit and format of a BasicUnitFormatter in an OK/Apply/Cancel dialog. The chosen unit
 * is held in the units field as a pending copy. SaveChanges writes it to the formatter,
 * RevertChanges reloads it from the formatter, and HasChanges compares the two. Each of these then
 * defers to the FormatterViewModel override for the remaining settings. Subclasses such as the
 * elevation view model stack their own fields on these same three overrides.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    internal class BasicUnitFormatterViewModel<T, T1> : FormatterViewModel
      where T : Observation
      where T1 : BaseObs
    {
        private Unit units;

        public BasicUnitFormatterViewModel(BasicUnitFormatter<T, T1> formatter)
          : base(formatter, DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel)
        {
            // Seeds the pending unit and format from the formatter, so the Units comparison in
            // HasChanges starts out equal.
            Units = formatter.Units;
            Format = formatter.Format;
        }

        private BasicUnitFormatter<T, T1> BasicFormatter
        {
            get { return Formatter as BasicUnitFormatter<T, T1>; }
        }

        public IEnumerable<Tuple<Unit, string, string>> UnitsOptions
        {
            get
            {
                // Re-queried on every enumeration: each unit the converter lists for the
                // formatter's property type becomes a (unit, name, symbol) tuple.
                foreach(var u in UnitConverter.GetUnits(BasicFormatter.PropertyType))
                {
                    yield return Tuple.Create(u, u.Name, u.Symbol);
                }
            }
        }

        public Unit Units
        {
            get { return units; }
            set
            {
                // Only a different unit raises the change notice, so reassigning the current unit
                // is silent.
                if(value != units)
                {
                    units = value;
                    NotifyOfPropertyChange("Units");
                }
            }
        }

        public IEnumerable<string> FormatOptions
        {
            // Qualified with Query.Models because inside this class the bare name Formatter
            // resolves to the inherited property, not the type.
            get { return Query.Models.Formatter.LinarFormatOptions; }
        }

        public override void SaveChanges()
        {
            if(BasicFormatter.Units != Units)
            {
                BasicFormatter.Units = Units;
            }
            base.SaveChanges();
        }

        public override bool HasChanges()
        {
            // A unit difference alone counts as a change; otherwise the base class decides.
            if(BasicFormatter.Units != Units)
            {
                return true;
            }
            return base.HasChanges();
        }

        public override void RevertChanges()
        {
            if(BasicFormatter.Units != Units)
            {
                Units = BasicFormatter.Units;
            }
            base.RevertChanges();
        }
    }
}
