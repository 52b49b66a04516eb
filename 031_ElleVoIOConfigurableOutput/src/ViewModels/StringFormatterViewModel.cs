/*
 * Edits a string formatter, and for a custom string provider it also edits the literal text.
 */
using ElleVo.IO.ConfigurableOutput.Models;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class StringFormatterViewModel : DataFormatterViewModel
    {
        public StringFormatterViewModel(StringFormatter dataFormatter)
		    : base(dataFormatter, new string[]{})
        {
            var customString = StringFormatter.DataProvider as CustomString;
		    if (customString != null)
		    {
	            // Other providers leave StringValue null.
	            StringValue = customString.StringValue;
		    }
        }

        private StringFormatter StringFormatter => DataFormatter as StringFormatter;

		#region Properties
		// This is a hack to get the alignment box to hide for the custom string
		public bool IsCustom => DataFormatter.DataProvider is CustomString;

		/// <summary>
		/// A plain property with no change notification.
		/// </summary>
		public string StringValue { get; set; }

		#endregion

		/// <summary>
		/// Writes only the alignment and the custom text, and format and max age are not written.
		/// Since CanSave is not overridden, a change to StringValue alone leaves CanSave false.
		/// </summary>
		public override void Save()
        {
	        DataFormatter.Alignment = Alignment;
            var customString = StringFormatter.DataProvider as CustomString;
            if (customString != null)
            {
                customString.StringValue = StringValue;
            }
        }

	    public override void SetDefaults()
	    {
	        Format = string.Empty;
	        Alignment = null;
	    }
    }
}
