/*
 * Holds GPS-related display text for data binding, filled by three Update overloads that each take
 * one parsed sentence type from the INS and do nothing when given null. Every value is stored as a
 * string. Each setter raises a change notification only when the new text differs from the old, so
 * repeated identical sentences cause no UI refresh.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Common.Time;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
	public class GpsViewModel : BindableObject
	{
		#region  Get / set
		private string gpsFilter;
		public string GpsFilter
		{
			get
			{
				return gpsFilter;
			}
			set
			{
				if (gpsFilter != value)
				{
					gpsFilter = value;
					NotifyOfPropertyChange(() => GpsFilter);
				}
			}
		}
		private string gpsStatus;
		public string GpsStatus
		{
			get
			{
				return gpsStatus;
			}
			set
			{
				if (gpsStatus != value)
				{
					gpsStatus = value;
					NotifyOfPropertyChange(() => GpsStatus);
				}
			}
		}

		private string gpsLat;
		public string GpsLat
		{
			get
			{
				return gpsLat;
			}
			set
			{
				if (gpsLat != value)
				{
					gpsLat = value;
					NotifyOfPropertyChange(() => GpsLat);
				}
			}
		}
		private string gpsLon;
		public string GpsLon
		{
			get
			{
				return gpsLon;
			}
			set
			{
				if (gpsLon != value)
				{
					gpsLon = value;
					NotifyOfPropertyChange(() => GpsLon);
				}
			}
		}
		private string gpsHeight;
		public string GpsHeight
		{
			get
			{
				return gpsHeight;
			}
			set
			{
				if (gpsHeight != value)
				{
					gpsHeight = value;
					NotifyOfPropertyChange(() => GpsHeight);
				}
			}
		}
		private string gpsQuality;
		public string GpsQuality
		{
			get
			{
				return gpsQuality;
			}
			set
			{
				if (gpsQuality != value)
				{
					gpsQuality = value;
					NotifyOfPropertyChange(() => GpsQuality);
				}
			}
		}
		private string validityTime;
		public string ValidityTime
		{
			get
			{
				return validityTime;
			}
			set
			{
				if (validityTime != value)
				{
					validityTime = value;
					NotifyOfPropertyChange(() => ValidityTime);
				}
			}
		}

		#endregion

		/// <summary>
		/// Shows the filter setting as its ToString text; a null sentence leaves the previous value
		/// on screen.
		/// </summary>
		public void Update(DataSentences.GpsFilterSentence gpsSentence)
		{
			if (gpsSentence == null)
			{
				return;
			}

			GpsFilter = gpsSentence.Filter.ToString();
		}

		/// <summary>
		/// Copies the working 2D position, height, quality and validity time from one sentence; the
		/// time is formatted with ToTimeUserString rather than ToString.
		/// </summary>
		public void Update(DataSentences.IxSeaGps1DataSentence gpsDs)
		{
			if (gpsDs == null)
			{
				return;
			}

			GpsLat = gpsDs.Geographic2DWorking.Lat.ToString();
			GpsLon = gpsDs.Geographic2DWorking.Lon.ToString();
			GpsHeight = gpsDs.Height.ToString();
			GpsQuality = gpsDs.Quality.ToString();
			ValidityTime = gpsDs.ValidityTime.ToTimeUserString();
		}

		public void Update(DataSentences.AlgorithmStatusDataSentence algSentence)
		{
			if (algSentence == null)
			{
				return;
			}

			// Text is built from the LSB flags in fixed order: Waiting, Received, Valid, Rejected.
			// For example, Received and Valid set gives "GPS Received Valid". With no flag set the
			// result is empty, which clears the displayed status.
			string gpsStatus = string.Empty;

			if (algSentence.LsbStatus.HasFlag(DataSentences.AlgorithmStatusDataSentence.LsbBits.GPS_WAITING))
			{
				gpsStatus += "GPS Waiting";
			}
			if (algSentence.LsbStatus.HasFlag(DataSentences.AlgorithmStatusDataSentence.LsbBits.GPS_RECEIVED))
			{
				gpsStatus += "GPS Received";
			}
			if (algSentence.LsbStatus.HasFlag(DataSentences.AlgorithmStatusDataSentence.LsbBits.GPS_VALID))
			{
				gpsStatus += " Valid";
			}
			if (algSentence.LsbStatus.HasFlag(DataSentences.AlgorithmStatusDataSentence.LsbBits.GPS_REJECTED))
			{
				gpsStatus += " Rejected";
			}
			GpsStatus = gpsStatus;
		}

	}
}
