/*
 * Backs the OK/Apply/Cancel format dialog for a TimeSpanObservationFormatter. It supplies that
 * formatter's static list of format strings and sets HasUnits to false, so the dialog offers a
 * format choice but no unit.
 */
using System.Collections.Generic;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;

namespace ElleVo.DataArchive.Query.Formatters.ViewModels {
    internal class TimeSpanObservationFormatterViewModel : FormatterViewModel
    {
        public TimeSpanObservationFormatterViewModel(TimeSpanObservationFormatter formatter)
          : base(formatter, DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel)
        {
            HasUnits = false;
        }
        
        public IEnumerable<string> FormatOptions
        {
            get { return TimeSpanObservationFormatter.FormatOptions; }
        }
    }
}
