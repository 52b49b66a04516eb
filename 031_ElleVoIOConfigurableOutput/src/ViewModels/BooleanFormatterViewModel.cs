/*
 * Wraps a BooleanFormatter for editing with no settings beyond those of the base; its defaults are
 * an empty format and no alignment.
 */
using ElleVo.IO.ConfigurableOutput.Models;
namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class BooleanFormatterViewModel : DataFormatterViewModel
    {
        public BooleanFormatterViewModel(BooleanFormatter dataFormatter) : base(dataFormatter)
        {
        }
        BooleanFormatter BooleanFormatter
        {
            get
            {
                return this.DataFormatter as BooleanFormatter;
            }
        }
        public override void SetDefaults()
        {
            this.Format = string.Empty;
            this.Alignment = null;
        }
    }
}
