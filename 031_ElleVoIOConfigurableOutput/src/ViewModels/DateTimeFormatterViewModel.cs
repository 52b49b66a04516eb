using System;
using System.Collections.Generic;
using ElleVo.IO.ConfigurableOutput.Models;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class DateTimeFormatterViewModel : DataFormatterViewModel
    {
        /// <summary>
        /// The base gets an empty list of options; the FormatOptions below hides the base
        /// collection with pairs taken from the formatter.
        /// </summary>
        public DateTimeFormatterViewModel(DateTimeFormatter dataFormatter)
            : base(dataFormatter, new List<string>())
        {
	        DateTimeKind = dataFormatter.DateTimeKind;
        }

        private DateTimeFormatter DateTimeFormatter => DataFormatter as DateTimeFormatter;

		#region Properties
		public IEnumerable<Tuple<string, string>> FormatOptions => DateTimeFormatter.FormatOptions;

	    /// <summary>
	    /// Has no change notification, so a binding will not see the value set by SetDefaults.
	    /// </summary>
	    public DateTimeKind DateTimeKind { get; set; }

		public IEnumerable<Tuple<DateTimeKind, string>> DateTimeKindOptions
		{
            get
            {
                yield return new Tuple<DateTimeKind, string>(DateTimeKind.Utc, "UTC");
                yield return new Tuple<DateTimeKind, string>(DateTimeKind.Local, "Local");
                yield return new Tuple<DateTimeKind, string>(DateTimeKind.Unspecified, "Unspecified");
            }
        }

		#endregion

		/// <summary>
		/// Does not call base.Save, so MaxAge is never written back for this formatter type.
		/// </summary>
		public override void Save()
        {
            DataFormatter.Format = Format;
            DataFormatter.Alignment = Alignment;

            DateTimeFormatter.DateTimeKind = DateTimeKind;
        }

	    /// <summary>
	    /// MaxAge is left as it was.
	    /// </summary>
	    public override void SetDefaults()
	    {
	        Format = "d.dd";
	        Alignment = null;
	        DateTimeKind = DateTimeKind.Utc;
	    }
    }
}
