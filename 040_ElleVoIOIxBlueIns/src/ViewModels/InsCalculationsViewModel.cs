/*
 * Holds the INS navigation solution as display strings (position, attitude, heading,
 * heave/surge/sway, speeds and their sigmas) plus five boolean sigma warnings for binding. Each
 * Update overload takes one parsed sentence type, does nothing on null and pushes its fields
 * through the property setters. The overloads that also take an IxBlueIns compare the received
 * sigmas against that object's warning levels, so the caller must pass a non-null instance. The
 * warning flags change only when a sigma sentence arrives.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Common.Time;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
	public class InsCalculationsViewModel : BindableObject
	{
		#region Get / set
		/// <summary>
		/// The warning setters, unlike the string ones below, notify on every assignment even when
		/// the value is unchanged, so each sigma sentence refreshes bound warnings.
		/// </summary>
		private bool attitudeSigmaWarning;
		public bool AttitudeSigmaWarning
		{
			get
			{
				return attitudeSigmaWarning;
			}
			set
			{
				attitudeSigmaWarning = value;
				NotifyOfPropertyChange(() => AttitudeSigmaWarning);
			}
		}

		private bool headingSigmaWarning;
		public bool HeadingSigmaWarning
		{
			get
			{
				return headingSigmaWarning;
			}
			set
			{
				headingSigmaWarning = value;
				NotifyOfPropertyChange(() => HeadingSigmaWarning);
			}
		}

		private bool positionSigmaWarning;
		public bool PositionSigmaWarning
		{
			get
			{
				return positionSigmaWarning;
			}
			set
			{
				positionSigmaWarning = value;
				NotifyOfPropertyChange(() => PositionSigmaWarning);
			}
		}

		private bool depthSigmaWarning;
		public bool DepthSigmaWarning
		{
			get
			{
				return depthSigmaWarning;
			}
			set
			{
				depthSigmaWarning = value;
				NotifyOfPropertyChange(() => DepthSigmaWarning);
			}
		}

		private bool velocitySigmaWarning;
		public bool VelocitySigmaWarning
		{
			get
			{
				return velocitySigmaWarning;
			}
			set
			{
				velocitySigmaWarning = value;
				NotifyOfPropertyChange(() => VelocitySigmaWarning);
			}
		}

		/// <summary>
		/// String properties notify only when the text actually changes.
		/// </summary>
		private string latitude;
		public string Latitude
		{
			get
			{
				return latitude;
			}
			set
			{
				if (latitude != value)
				{
					latitude = value;
					NotifyOfPropertyChange(() => Latitude);
				}
			}
		}
		private string sigmaLat;
		public string SigmaLat
		{
			get
			{
				return sigmaLat;
			}
			set
			{
				if (sigmaLat != value)
				{
					sigmaLat = value;
					NotifyOfPropertyChange(() => SigmaLat);
				}
			}
		}
		private string longitude;
		public string Longitude
		{
			get
			{
				return longitude;
			}
			set
			{
				if (longitude != value)
				{
					longitude = value;
					NotifyOfPropertyChange(() => Longitude);
				}
			}
		}
		private string sigmaLon;
		public string SigmaLon
		{
			get
			{
				return sigmaLon;
			}
			set
			{
				if (sigmaLon != value)
				{
					sigmaLon = value;
					NotifyOfPropertyChange(() => SigmaLon);
				}
			}
		}

		private string sigmaRoll;
		public string SigmaRoll
		{
			get
			{
				return sigmaRoll;
			}
			set
			{
				if (sigmaRoll != value)
				{
					sigmaRoll = value;
					NotifyOfPropertyChange(() => SigmaRoll);
				}
			}
		}
		private string roll;
		public string Roll
		{
			get
			{
				return roll;
			}
			set
			{
				if (roll != value)
				{
					roll = value;
					NotifyOfPropertyChange(() => Roll);
				}
			}
		}
		private string pitch;
		public string Pitch
		{
			get
			{
				return pitch;
			}
			set
			{
				if (pitch != value)
				{
					pitch = value;
					NotifyOfPropertyChange(() => Pitch);
				}
			}
		}
		private string sigmaPitch;
		public string SigmaPitch
		{
			get
			{
				return sigmaPitch;
			}
			set
			{
				if (sigmaPitch != value)
				{
					sigmaPitch = value;
					NotifyOfPropertyChange(() => SigmaPitch);
				}
			}
		}

		private string heading;
		public string Heading
		{
			get
			{
				return heading;
			}
			set
			{
				if (heading != value)
				{
					heading = value;
					NotifyOfPropertyChange(() => Heading);
				}
			}
		}
		private string sigmaHeading;
		public string SigmaHeading
		{
			get
			{
				return sigmaHeading;
			}
			set
			{
				if (sigmaHeading != value)
				{
					sigmaHeading = value;
					NotifyOfPropertyChange(() => SigmaHeading);
				}
			}
		}
		private string altitude;
		public string Altitude
		{
			get
			{
				return altitude;
			}
			set
			{
				if (altitude != value)
				{
					altitude = value;
					NotifyOfPropertyChange(() => Altitude);
				}
			}
		}
		private string sigmaAltitude;
		public string SigmaAltitude
		{
			get
			{
				return sigmaAltitude;
			}
			set
			{
				if (sigmaAltitude != value)
				{
					sigmaAltitude = value;
					NotifyOfPropertyChange(() => SigmaAltitude);
				}
			}
		}
		private string heave;
		public string Heave
		{
			get
			{
				return heave;
			}
			set
			{
				if (heave != value)
				{
					heave = value;
					NotifyOfPropertyChange(() => Heave);
				}
			}
		}
		private string surge;
		public string Surge
		{
			get
			{
				return surge;
			}
			set
			{
				if (surge != value)
				{
					surge = value;
					NotifyOfPropertyChange(() => Surge);
				}
			}
		}
		private string sway;
		public string Sway
		{
			get
			{
				return sway;
			}
			set
			{
				if (sway != value)
				{
					sway = value;
					NotifyOfPropertyChange(() => Sway);
				}
			}
		}

		private string speed;
		public string Speed
		{
			get
			{
				return speed;
			}
			set
			{
				if (speed != value)
				{
					speed = value;
					NotifyOfPropertyChange(() => Speed);
				}
			}
		}
		private string upSpeed;
		public string UpSpeed
		{
			get
			{
				return upSpeed;
			}
			set
			{
				if (upSpeed != value)
				{
					upSpeed = value;
					NotifyOfPropertyChange(() => UpSpeed);
				}
			}
		}
		private string eastSpeed;
		public string EastSpeed
		{
			get
			{
				return eastSpeed;
			}
			set
			{
				if (eastSpeed != value)
				{
					eastSpeed = value;
					NotifyOfPropertyChange(() => EastSpeed);
				}
			}
		}
		private string northSpeed;
		public string NorthSpeed
		{
			get
			{
				return northSpeed;
			}
			set
			{
				if (northSpeed != value)
				{
					northSpeed = value;
					NotifyOfPropertyChange(() => NorthSpeed);
				}
			}
		}
		private string upSigmaSpeed;
		public string UpSigmaSpeed
		{
			get
			{
				return upSigmaSpeed;
			}
			set
			{
				if (upSigmaSpeed != value)
				{
					upSigmaSpeed = value;
					NotifyOfPropertyChange(() => UpSigmaSpeed);
				}
			}
		}
		private string eastSigmaSpeed;
		public string EastSigmaSpeed
		{
			get
			{
				return eastSigmaSpeed;
			}
			set
			{
				if (eastSigmaSpeed != value)
				{
					eastSigmaSpeed = value;
					NotifyOfPropertyChange(() => EastSigmaSpeed);
				}
			}
		}
		private string northSigmaSpeed;
		public string NorthSigmaSpeed
		{
			get
			{
				return northSigmaSpeed;
			}
			set
			{
				if (northSigmaSpeed != value)
				{
					northSigmaSpeed = value;
					NotifyOfPropertyChange(() => NorthSigmaSpeed);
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
		/// Only Heading is taken from this observation; its sigma is set by the HRP sigma overload.
		/// </summary>
		public void Update(NavViewCore.Observations.NmeaHdt headingDs)
		{
			if (headingDs == null)
			{
				return;
			}

			Heading = headingDs.Heading.ToString();
		}

		/// <summary>
		/// Pitch and roll always update together from one attitude sentence, while their sigmas
		/// come from the HRP sigma overload.
		/// </summary>
		public void Update(DataSentences.IxSeaAttitudeDataSentence attitudeDs)
		{
			if (attitudeDs == null)
			{
				return;
			}

			// Pitch passes through Inverse() before display while Roll is shown as received, so
			// the displayed pitch is not the sentence's raw pitch value.
			Pitch = attitudeDs.Pitch.Inverse().ToString();
			Roll = attitudeDs.Roll.ToString();
		}

		/// <summary>
		/// Heave, surge and sway all come from one sentence, so they always update together.
		/// </summary>
		public void Update(DataSentences.IxSeaHeaveDataSentence heaveDs)
		{
			if (heaveDs == null)
			{
				return;
			}

			Heave = heaveDs.Heave.ToString();
			Surge = heaveDs.Surge.ToString();
			Sway = heaveDs.Sway.ToString();
		}

		public void Update(DataSentences.IxSeaSpeedDataSentence speedDs)
		{
			if (speedDs == null)
			{
				return;
			}

			// Speed is converted with ToKnots() before display, while the three velocity
			// components are shown in whatever unit the sentence holds.
			Speed = speedDs.Speed.ToKnots().ToString();
			EastSpeed = speedDs.VelocityEast.ToString();
			NorthSpeed = speedDs.VelocityNorth.ToString();
			UpSpeed = speedDs.VelocityUp.ToString();
		}

		/// <summary>
		/// The caller must supply ins; it is dereferenced for VelocityWarningLevel whenever the
		/// sentence is non-null.
		/// </summary>
		public void Update(DataSentences.IxSeaSigmaSpeedDataSentence speedSigmaDs, IxBlueIns ins)
		{
			if (speedSigmaDs == null)
			{
				return;
			}

			// The sigma strings are set before the warning is computed, so the bound text and the
			// flag describe the same sentence.
			UpSigmaSpeed = speedSigmaDs.SigmaVelocityUp.ToString();
			NorthSigmaSpeed = speedSigmaDs.SigmaVelocityNorth.ToString();
			EastSigmaSpeed = speedSigmaDs.SigmaVelocityEast.ToString();

			// The warning is set if any one of the three sigma components exceeds the level. The
			// comparison is strict: with a level of 0.5, a sigma of 0.6 warns but exactly 0.5 does
			// not.
			VelocitySigmaWarning = speedSigmaDs.SigmaVelocityNorth > ins.VelocityWarningLevel ||
									speedSigmaDs.SigmaVelocityEast > ins.VelocityWarningLevel ||
									speedSigmaDs.SigmaVelocityUp > ins.VelocityWarningLevel;
		}


		public void Update(DataSentences.IxSeaSigmaHRPDataSentence hrpSigmaDs, IxBlueIns ins)
		{
			if (hrpSigmaDs == null)
			{
				return;
			}

			SigmaHeading = hrpSigmaDs.SigmaHeading.ToString();
			SigmaPitch = hrpSigmaDs.SigmaPitch.ToString();
			SigmaRoll = hrpSigmaDs.SigmaRoll.ToString();

			// Roll and pitch share AttitudeWarningLevel, while heading uses its own
			// HeadingWarningLevel, so a large heading sigma alone never raises
			// AttitudeSigmaWarning.
			AttitudeSigmaWarning = hrpSigmaDs.SigmaRoll > ins.AttitudeWarningLevel ||
									hrpSigmaDs.SigmaPitch > ins.AttitudeWarningLevel;

			HeadingSigmaWarning = hrpSigmaDs.SigmaHeading > ins.HeadingWarningLevel;
		}

		public void Update(DataSentences.IxSeaPositionDataSentence position)
		{
			if (position == null)
			{
				return;
			}

			// Latitude, longitude and altitude are shown with plain ToString; their sigmas arrive
			// separately through the sigma-position overload.
			Latitude = position.Latitude.ToString();
			Longitude = position.Longitude.ToString();
			Altitude = position.Altitude.ToString();
		}

		/// <summary>
		/// The caller must pass ins for its PositionWarningLevel and DepthWarningLevel; a null
		/// posSigDs leaves both warnings at their previous values.
		/// </summary>
		public void Update(DataSentences.IxSeaSigmaPositionDataSentence posSigDs, IxBlueIns ins)
		{
			if (posSigDs == null)
			{
				return;
			}

			SigmaLat = posSigDs.SigmaLatitude.ToString();
			SigmaLon = posSigDs.SigmaLongitude.ToString();
			SigmaAltitude = posSigDs.SigmaAltitude.ToString();

			// Horizontal sigmas are checked against PositionWarningLevel, but the altitude sigma
			// drives DepthSigmaWarning against DepthWarningLevel. For example, with levels 2 and 1
			// and sigmas lat 1.5, lon 1.8, alt 1.2, there is no position warning but there is a
			// depth warning.
			PositionSigmaWarning = posSigDs.SigmaLatitude > ins.PositionWarningLevel ||
									posSigDs.SigmaLongitude > ins.PositionWarningLevel;
			DepthSigmaWarning = posSigDs.SigmaAltitude > ins.DepthWarningLevel;
		}

		public void Update(DataSentences.IxSeaTimeDataSentence timeDs)
		{
			if (timeDs == null)
			{
				return;
			}

			// This ValidityTime is separate from the GPS view model's and is set only from the
			// time sentence.
			ValidityTime = timeDs.ValidityTime.ToTimeUserString();
		}
	}
}
