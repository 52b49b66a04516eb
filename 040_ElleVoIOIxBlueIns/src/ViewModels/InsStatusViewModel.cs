/*
 * Turns the system, algorithm and sensor status sentences of a RealTimeData snapshot into
 * multi-line display text, and tracks for each group whether its latest sentence is too old.
 * Update is the only public entry. It refreshes each group whose sentence is non-null, recording
 * that sentence's SystemTime, then recomputes all three stale flags against a 10-second limit. A
 * group whose sentence is missing keeps its old text and timestamp, so its stale flag turns on
 * once that timestamp ages past the limit.
 */
using System;
using ElleVo.Common.ViewModel;

using ElleVo.Common.Time;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
	public class InsStatusViewModel : BindableObject
	{

		#region Get / set

		/// <summary>
		/// Timestamp of the last system-status sentence. It starts at zero, so before the first
		/// sentence arrives the age is measured from zero and the group reads stale once
		/// TimeController.SystemNow passes 10 seconds.
		/// </summary>
		private TimeSpan systemStatusSystemTime = new TimeSpan(0);
		private bool isSystemStatusStale;
		public bool IsSystemStatusStale
		{
			get
			{
				return isSystemStatusStale;
			}
			set
			{
				if(isSystemStatusStale != value)
				{
					isSystemStatusStale = value;
					NotifyOfPropertyChange(() => IsSystemStatusStale);
				}
			}
		}

		private string systemStatus;
		public string SystemStatus
		{
			get
			{
				return systemStatus;
			}
			set
			{
				if (systemStatus != value)
				{
					systemStatus = value;
					NotifyOfPropertyChange(() => SystemStatus);
				}
			}
		}
		private string systemStatus2;
		public string SystemStatus2
		{
			get
			{
				return systemStatus2;
			}
			set
			{
				if (systemStatus2 != value)
				{
					systemStatus2 = value;
					NotifyOfPropertyChange(() => SystemStatus2);
				}
			}
		}


		private TimeSpan algorithmStatusSystemTime = new TimeSpan(0);
		private bool isAlgorithmStatusStale;
		public bool IsAlgorithmStatusStale
		{
			get
			{
				return isAlgorithmStatusStale;
			}
			set
			{
				if (isAlgorithmStatusStale != value)
				{
					isAlgorithmStatusStale = value;
					NotifyOfPropertyChange(() => IsAlgorithmStatusStale);
				}
			}
		}

		private string algorithmStatus1;
		public string AlgorithmStatus1
		{
			get
			{
				return algorithmStatus1;
			}
			set
			{
				if (algorithmStatus1 != value)
				{
					algorithmStatus1 = value;
					NotifyOfPropertyChange(() => AlgorithmStatus1);
				}
			}
		}
		private string algorithmStatus2;
		public string AlgorithmStatus2
		{
			get
			{
				return algorithmStatus2;
			}
			set
			{
				if (algorithmStatus2 != value)
				{
					algorithmStatus2 = value;
					NotifyOfPropertyChange(() => AlgorithmStatus2);
				}
			}
		}

		private TimeSpan sensorStatusSystemTime = new TimeSpan(0);
		private bool isSensorStatusStale;
		public bool IsSensorStatusStale
		{
			get
			{
				return isSensorStatusStale;
			}
			set
			{
				if (isSensorStatusStale != value)
				{
					isSensorStatusStale = value;
					NotifyOfPropertyChange(() => IsSensorStatusStale);
				}
			}
		}

		private string sensorStatus1;
		public string SensorStatus1
		{
			get
			{
				return sensorStatus1;
			}
			set
			{
				if (sensorStatus1 != value)
				{
					sensorStatus1 = value;
					NotifyOfPropertyChange(() => SensorStatus1);
				}
			}
		}
		private string sensorStatus2;
		public string SensorStatus2
		{
			get
			{
				return sensorStatus2;
			}
			set
			{
				if (sensorStatus2 != value)
				{
					sensorStatus2 = value;
					NotifyOfPropertyChange(() => SensorStatus2);
				}
			}
		}

		#endregion

		/// <summary>
		/// realTimeData must be non-null. Staleness is computed after the three group updates, so a
		/// sentence arriving in this call counts as fresh.
		/// </summary>
		public void Update(RealTimeData realTimeData)
		{
			UpdateSystemStatus(realTimeData.StatusDataSentence);
			UpdateAlgorithmStatus(realTimeData.AlgStsDataSentence);
			UpdateSensorStatus(realTimeData.SorStsDataSentence);

			UpdateStaleStatus(TimeSpan.FromSeconds(10));
		}

		private void UpdateSystemStatus(StatusDataSentence sentence)
		{
			if (sentence == null)
			{
				return;
			}
			systemStatusSystemTime = sentence.SystemTime;
			string tempStatus = sentence.SystemStatus;
			// Comma-separated status text is split into lines, so "A, B" becomes "A\nB".
			SystemStatus = tempStatus.Replace(", ", "\n");

			tempStatus = sentence.SystemStatus2;
			SystemStatus2 = tempStatus.Replace(", ", "\n");
		}

		private void UpdateAlgorithmStatus(AlgorithmStatusDataSentence algoSentence)
		{
			if (algoSentence == null)
			{
				return;
			}

			algorithmStatusSystemTime = algoSentence.SystemTime;
			string tempStatus = algoSentence.AlgorithmStatus1;
			AlgorithmStatus1 = tempStatus.Replace(", ", "\n");

			tempStatus = algoSentence.AlgorithmStatus2;
			AlgorithmStatus2 = tempStatus.Replace(", ", "\n");
		}

		private void UpdateSensorStatus(SensorStatusDataSentence sensorSentence)
		{
			if (sensorSentence == null)
			{
				return;
			}

			sensorStatusSystemTime = sensorSentence.SystemTime;
			string tempStatus = sensorSentence.SensorStatus1;
			// A sensor status of "0" is shown as empty text instead of a literal zero; any other
			// value is split into lines like the other groups.
			if (tempStatus == "0")
			{
				SensorStatus1 = string.Empty;
			}
			else
			{
				SensorStatus1 = tempStatus.Replace(", ", "\n");
			}

			if (sensorSentence.SensorStatus2 == "0")
			{
				SensorStatus2 = string.Empty;
			}
			else
			{
				SensorStatus2 = sensorSentence.SensorStatus2.Replace(", ", "\n");
			}
		}

		/// <summary>
		/// A group is stale only when its age strictly exceeds maxTime. With maxTime 10 s and a
		/// last sentence at 100 s, a SystemNow of 111 s gives stale and 110 s does not.
		/// </summary>
		private void UpdateStaleStatus(TimeSpan maxTime)
		{
			// If exception => stale true
			try
			{
				IsSensorStatusStale = TimeController.SystemNow - sensorStatusSystemTime > maxTime;
			}
			catch
			{
				IsSensorStatusStale = true;
			}

			// Each group has its own try, so a failure computing one age marks only that group
			// stale and the other groups are still evaluated.
			try
			{
				IsAlgorithmStatusStale = TimeController.SystemNow - algorithmStatusSystemTime > maxTime;
			}
			catch
			{
				IsAlgorithmStatusStale = true;
			}

			try
			{
				IsSystemStatusStale = TimeController.SystemNow - systemStatusSystemTime > maxTime;
			}
			catch
			{
				IsSystemStatusStale = true;
			}
		}
	}
}
