/*
 * Presents the latest cable fish sentence as read-only text properties for a property grid,
 * grouped under the CableFish category. Update swaps in a new sentence, and each getter formats
 * the current one on every read, so the shown values track the last accepted sentence.
 */
namespace ElleVo.IO.Rov.CableFish.ViewModels
{
	using System.ComponentModel;
	using ElleVo.IO.Rov.CableFish.Models;
	using ElleVo.NavViewCore.Observations;
	using ElleVo.NavViewCore.Observations.ViewModels;

	[DisplayName("CableFish")]
    internal class CableFishSentenceViewModel : DataSentenceViewModel
    {
        #region Constructor

        public CableFishSentenceViewModel(CableFishDataSentence CableFishDataSentence) : base(CableFishDataSentence)
        {
        }

	    /// <summary>
	    /// Sentences of any other type are ignored, so the previous sentence stays shown.
	    /// </summary>
	    public override void Update(DataSentence dataSentence)
	    {
		    if (dataSentence is CableFishDataSentence sentence) this.DataSentence = sentence;
	    }

		#endregion //Constructor

		#region Properties

		[Browsable(false)]
		public override string Name { get { return "Cable Fish"; } }

        /// <summary>
        /// Yields null when the held sentence is not a CableFishDataSentence; every getter below
        /// reads through it.
        /// </summary>
        private CableFishDataSentence CableFishDataSentence => this.DataSentence as CableFishDataSentence;

		[Category("CableFish")]
		[DisplayName("Pitch")]
		public string Pitch
		{
			// N2 rounds to two decimals with current-culture separators, so a pitch of 1.236
			// degrees shows as 1.24°.
			get { return $"{CableFishDataSentence.Pitch.DecimalDegrees:N2}°"; }
		}

        [Category("CableFish")]
        [DisplayName("Roll")]
        public string Roll
        {
            get { return $"{CableFishDataSentence.Roll.DecimalDegrees:N2}°"; }
        }

        [Category("CableFish")]
        [DisplayName("Altitude")]
        public string Altitude
        {
            get { return $"{CableFishDataSentence.Altitude.Metres:N2}m"; }
        }

		[Category("CableFish")]
		[DisplayName("Depth")]
		public string Depth
		{
			get { return $"{CableFishDataSentence.Depth.Metres:N2}m"; }
		}

		[Category("CableFish")]
		[DisplayName("Water Depth")]
		public string WaterDepth
		{
			get { return $"{CableFishDataSentence.WaterDepth.Metres:N2}m"; }
		}
		
		[Category("CableFish")]
		[DisplayName("Northing")]
		public string Northing
		{
			// Grid coordinates keep three decimals, so 6123456.7891 shows as 6,123,456.789m under
			// a culture with comma grouping.
			get { return $"{CableFishDataSentence.Northing:N3}m"; }
		}

		[Category("CableFish")]
		[DisplayName("Easting")]
		public string Easting
		{
			get { return $"{CableFishDataSentence.Easting:N3}m"; }
		}

		[Category("CableFish")]
		[DisplayName("Layback")]
		public string Layback
		{
			get { return $"{CableFishDataSentence.Layback.Metres:N2}m"; }
		}
		#endregion //Properties
	}
}
