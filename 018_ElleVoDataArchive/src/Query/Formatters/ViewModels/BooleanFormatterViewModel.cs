/*
 * Backs the OK/Apply/Cancel format dialog for a BooleanFormatter. It adds only BooleanFormatter's
 * static list of format strings to the base view model and clears HasUnits, as no unit is chosen
 * here.
 */
using System.Collections.Generic;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    internal class BooleanFormatterViewModel : FormatterViewModel
    {
        public BooleanFormatterViewModel(BooleanFormatter formatter)
          : base(formatter, DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel)
        {
            HasUnits = false;
        }

        public IEnumerable<string> FormatOptions
        {
            get { return BooleanFormatter.FormatOptions; }
        }
    }
}
