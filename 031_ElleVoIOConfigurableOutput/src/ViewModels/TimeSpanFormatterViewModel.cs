/*
 * Edits a time span formatter using only the base fields, with its own option list and default
 * format.
 */
using ElleVo.IO.ConfigurableOutput.Models;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class TimeSpanFormatterViewModel : DataFormatterViewModel
    {
        public TimeSpanFormatterViewModel(TimeSpanFormatter dataFormatter)
            : base(dataFormatter, TimeSpanFormatter.FormatOptions)
        {
        }

	    public override void SetDefaults()
	    {
	        Format = "F1";
	        Alignment = null;
	    }
    }
}
