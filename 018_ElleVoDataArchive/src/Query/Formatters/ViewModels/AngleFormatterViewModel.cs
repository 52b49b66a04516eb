/*
 * Backs the OK/Apply/Cancel format dialog for heading, yaw and angle formatters. It accepts any
 * Formatter, offers HeadingFormatter's format strings for all of them and clears HasUnits, so no
 * unit is chosen here.
 */
using System.Collections.Generic;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    internal class AngleFormatterViewModel : FormatterViewModel
    {
        public AngleFormatterViewModel(Formatter formatter)
          : base(formatter, DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel)
        {
            HasUnits = false;
        }

        public IEnumerable<string> FormatOptions
        {
            get { return HeadingFormatter.FormatOptions; }
        }
    }
}
