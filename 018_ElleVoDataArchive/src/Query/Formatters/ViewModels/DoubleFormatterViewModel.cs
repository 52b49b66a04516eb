/*
 * Backs the OK/Apply/Cancel format dialog for a DoubleFormatter. It exposes DoubleFormatter's
 * static format strings and clears HasUnits, so no unit selection is offered.
 */
using System.Collections.Generic;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    internal class DoubleFormatterViewModel : FormatterViewModel
    {
        public DoubleFormatterViewModel(DoubleFormatter formatter)
          : base(formatter, DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel)
        {
            HasUnits = false;
        }

        public IEnumerable<string> FormatOptions
        {
            get { return DoubleFormatter.FormatOptions; }
        }
    }
}
