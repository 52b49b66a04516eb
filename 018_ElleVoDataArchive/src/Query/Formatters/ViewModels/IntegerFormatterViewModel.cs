/*
 * Backs the OK/Apply/Cancel format dialog for an IntegerFormatter. It offers IntegerFormatter's
 * static format strings on top of the base view model and clears HasUnits, since no unit is
 * chosen.
 */
using System.Collections.Generic;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    internal class IntegerFormatterViewModel : FormatterViewModel
    {
        public IntegerFormatterViewModel(IntegerFormatter formatter)
          : base(formatter, DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel)
        {
            HasUnits = false;
        }

        public IEnumerable<string> FormatOptions
        {
            get { return IntegerFormatter.FormatOptions; }
        }
    }
}
