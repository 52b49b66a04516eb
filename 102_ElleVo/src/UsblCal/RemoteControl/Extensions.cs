/*
 * Converts USBL calibration data in both directions between the application's domain models and
 * the protobuf messages used by the gRPC remote-control layer. Most FromDto and ToDto methods come
 * in mirrored pairs that copy field by field. Along the way, plain doubles become unit types
 * (degrees, metres), GUIDs become strings and back, and repeated protobuf fields become lists.
 * Composite conversions call the element conversions for their stations, beacons, reference
 * systems and data sources. The observation methods at the end merge a raw USBL observation with
 * its optional edit record, so that edited sigmas and rejection take precedence over the raw
 * values.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataAccess;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;
using System.Linq;
using ElleVo.NavViewCore.Protobuf.Observations;
using Google.Protobuf.WellKnownTypes;
using Geographic2D = ElleVo.Common.Coordinates.Geographic2D;
using Angle = ElleVo.Common.Units.Angle;

namespace ElleVo.UsblCal.RemoteControl
{
	/// <summary>
	/// The class holds only static extension methods with no shared state, so the conversions can
	/// be called in any order and from any thread.
	/// </summary>
	internal static class Extensions
	{
		/// <summary>
		/// The id, name and finalized flag are copied unchanged into the client-side reference.
		/// </summary>
		public static Client.UsblCalReference FromDto(this UsblCalInfo dto)
		{
			return new Client.UsblCalReference(dto.Id, dto.Name, dto.IsFinalized);
		}

		/// <summary>
		/// A running calibration control is always reported as not finalized. The UsblCalibration
		/// overload below passes the item's own flag instead.
		/// </summary>
		public static UsblCalInfo ToDto(this UsblCalibrationControl item)
		{
			return new UsblCalInfo
			{
				Id = item.DatabaseId,
				Name = item.Name,
				IsFinalized = false
			};
		}

		public static UsblCalInfo ToDto(this UsblCalibration item)
		{
			return new UsblCalInfo
			{
				Id = item.DatabaseId,
				Name = item.Name,
				IsFinalized = item.IsFinalized
			};
		}

		/// <summary>
		/// Rebuilds the control config from the message. The centre point is built from two
		/// decimal-degree values, the heading is read in degrees and the radius in metres. The new
		/// Guid(string) call throws FormatException when VesselCalculationId is not GUID text.
		/// </summary>
		public static UsblCalControlConfig FromDto(this UsblCalControlConfigDto config)
		{
			return new UsblCalControlConfig
			{
				CollectAtCardinals = config.CollectAtCardinals, CollectOverTop = config.CollectOverTop,
				OverTopOption = config.CollectionOptionOverTop.FromDto(),
				CardinalOption = config.CollectionOptionCardinal.FromDto(), AutoStopCount = config.AutoStopCount,
				AutoStop = config.AutoStop,
				CenterPoint = new Geographic2D(Latitude.FromDegrees(config.CenterLat), Longitude.FromDegrees(config.CenterLon)),
				PrimaryHeading = Angle.FromDegrees(config.PrimaryHeading), Radius = Length.FromMetres(config.Radius),
				VesselCalcId = new System.Guid(config.VesselCalculationId),
				Geographic2DVesselDataSource = config.Geographic2DDataSource.FromDto(),
				HeadingVesselDataSource = config.HeadingDataSource.FromDto(),
				PitchRollVesselDataSource = config.PitchRollDataSource.FromDto(),
				ElevationVesselDataSource = config.ElevationDataSource.FromDto(),
				UsblSystemDataSource = config.UsblSystemDataSource.FromDto()
			};
		}

		/// <summary>
		/// This is the inverse of the method above. Guid.ToString uses the default hyphenated
		/// format, which the Guid(string) constructor parses back, so the id survives a round trip.
		/// </summary>
		public static UsblCalControlConfigDto ToDto(this UsblCalControlConfig config)
		{
			return new UsblCalControlConfigDto
			{
				CollectAtCardinals = config.CollectAtCardinals, CollectOverTop = config.CollectOverTop,
				CollectionOptionOverTop = config.OverTopOption.ToDto(),
				CollectionOptionCardinal = config.CardinalOption.ToDto(), AutoStopCount = config.AutoStopCount,
				AutoStop = config.AutoStop, CenterLat = config.CenterPoint.Lat.DecimalDegrees,
				CenterLon = config.CenterPoint.Lon.DecimalDegrees,
				PrimaryHeading = config.PrimaryHeading.DecimalDegrees, Radius = config.Radius.Metres,
				VesselCalculationId = config.VesselCalcId.ToString(),
				Geographic2DDataSource = config.Geographic2DVesselDataSource.ToDto(),
				HeadingDataSource = config.HeadingVesselDataSource.ToDto(),
				PitchRollDataSource = config.PitchRollVesselDataSource.ToDto(),
				ElevationDataSource = config.ElevationVesselDataSource.ToDto(),
				UsblSystemDataSource = config.UsblSystemDataSource.ToDto(),
			};
		}

		/// <summary>
		/// Both helpers return their argument as the other type, which compiles only because an
		/// implicit conversion exists between the two. No value is translated here.
		/// </summary>
		private static UsblCalDataCollectionOption FromDto(this UsblCalDataCollectionOptionDto dto) => dto;
		private static UsblCalDataCollectionOptionDto ToDto(this UsblCalDataCollectionOption dto) => dto;

		/// <summary>
		/// The starting beacon position is split into latitude and longitude in decimal degrees,
		/// and the elevation and the three sigmas are flattened to metres.
		/// </summary>
		public static BeaconReferenceConfigDto ToDto(this BeaconReferenceConfig item)
		{
			return new BeaconReferenceConfigDto
			{
				Id = item.Id, Name = item.Name, Description = item.Description, Address = item.Address,
				IsBeaconDepthFixed = item.IsBeaconDepthFixed,
				IsBeaconPositionFixed = item.IsBeaconPositionFixed,
				StartingBeaconLat = item.StartingBeaconGeo2D.Lat.DecimalDegrees,
				StartingBeaconLon = item.StartingBeaconGeo2D.Lon.DecimalDegrees,
				StartingBeaconElevation = item.StartingBeaconElevation.Metres,
				StartingBeaconSigmaEast = item.StartingBeaconSigmaEast.Metres,
				StartingBeaconSigmaNorth = item.StartingBeaconSigmaNorth.Metres,
				StartingBeaconSigmaElevation = item.StartingBeaconSigmaElevation.Metres
			};
		}

		/// <summary>
		/// Reverses the beacon conversion. A sigma of 0.3 in the message becomes
		/// Length.FromMetres(0.3), so the message values must already be in metres.
		/// </summary>
		public static BeaconReferenceConfig FromDto(this BeaconReferenceConfigDto item)
		{
			return new BeaconReferenceConfig()
			{
				Id = item.Id, Name = item.Name, Description = item.Description, Address = item.Address,
				IsBeaconDepthFixed = item.IsBeaconDepthFixed, IsBeaconPositionFixed = item.IsBeaconPositionFixed,
				StartingBeaconGeo2D = new Geographic2D(Latitude.FromDegrees(item.StartingBeaconLat),
					Longitude.FromDegrees(item.StartingBeaconLon)),
				StartingBeaconElevation = Length.FromMetres(item.StartingBeaconElevation),
				StartingBeaconSigmaEast = Length.FromMetres(item.StartingBeaconSigmaEast),
				StartingBeaconSigmaNorth = Length.FromMetres(item.StartingBeaconSigmaNorth),
				StartingBeaconSigmaElevation = Length.FromMetres(item.StartingBeaconSigmaElevation),
			};
		}

		/// <summary>
		/// The GUID data source id travels as a string, and the offsets go through their own ToDto
		/// conversion.
		/// </summary>
		public static ReferenceSystemConfigDto ToDto(this ReferenceSystemConfig item)
		{
			return new ReferenceSystemConfigDto()
				{
					Id = item.Id, DataSourceId = item.DataSourceId.ToString(), Description = item.Description,
					Name = item.Name,
					Offsets = item.Offsets.ToDto()
				};
		}

		/// <summary>
		/// The id is passed through the constructor rather than the initializer. The data source id
		/// must be valid GUID text, or the Guid constructor throws.
		/// </summary>
		public static ReferenceSystemConfig FromDto(this ReferenceSystemConfigDto item)
		{
			return new ReferenceSystemConfig(item.Id)
			{
				DataSourceId = new System.Guid(item.DataSourceId), Description = item.Description,
				Name = item.Name,
				Offsets = item.Offsets.FromDto()
			};
		}

		/// <summary>
		/// The Color string is parsed by FromColorString. ToList copies the session ids into a new
		/// list, so the config does not hold the message's repeated field.
		/// </summary>
		public static StationDataConfig FromDto(this StationDataConfigDto item)
		{
			return new StationDataConfig()
			{
				Id = item.Id, Name = item.Name, Color = item.Color.FromColorString(), Description = item.Description,
				IsUsed = item.IsUsed,
				SessionId = item.SessionIds.ToList()
			};
		}

		public static StationDataConfigDto ToDto(this StationDataConfig item)
		{
			// Protobuf repeated fields are get-only, so SessionIds cannot be set in the
			// initializer and is filled afterwards.
			var result = new StationDataConfigDto()
			{
				Id = item.Id, Name = item.Name, Description = item.Description, Color = item.Color.ToColorString(),
				IsUsed = item.IsUsed,
			};
			result.SessionIds.AddRange(item.SessionId);
			return result;
		}

		/// <summary>
		/// Each of the four system data sources arrives as an Id and Name message and is split into
		/// a GUID and a name. Those messages must be set, because their Id is read directly and
		/// must be GUID text. Stations, reference systems and beacons are converted element by
		/// element into new lists.
		/// </summary>
		public static UsblCalProcessingConfig FromDto(this UsblCalProcessingConfigDto item)
		{
			return new UsblCalProcessingConfig()
			{
				Name = item.Name, Description = item.Description, ApplyPitchRoll = item.ApplyPitchRoll,
				IsFinalized = item.IsFinalized,
				UsblLeverArm = item.UsblLeverArm.FromDto(), UsblSystemOffsets = item.UsblSystemOffsets.FromDto(),
				UsblSystemDataSourceId = new System.Guid(item.UsblSystemDataSource.Id),
				UsblSystemDataSourceName = item.UsblSystemDataSource.Name,
				ElevationSystemDataSourceId = new System.Guid(item.ElevationSystemDataSource.Id),
				ElevationSystemDataSourceName = item.ElevationSystemDataSource.Name,
				HeadingSystemDataSourceId = new System.Guid(item.HeadingSystemDataSource.Id),
				HeadingSystemDataSourceName = item.HeadingSystemDataSource.Name,
				PitchRollSystemDataSourceId = new System.Guid(item.PitchRollSystemDataSource.Id),
				PitchRollSystemDataSourceName = item.PitchRollSystemDataSource.Name,
				ElevationSourceLeverArm = item.ElevationSourceLeverArm.FromDto(),
				HeadingCMinusO = Angle.FromDegrees(item.HeadingCMinusO),
				PitchCMinusO = Angle.FromDegrees(item.PitchCMinusO), RollCMinusO = Angle.FromDegrees(item.RollCMinusO),
				CalculateHeading = item.CalculateHeading, CalculateScale = item.CalculateScale,
				CalculatePitchRoll = item.CalculatePitchRoll,
				StationDataConfigList = item.Stations.Select(s => s.FromDto()).ToList(),
				ReferenceSystems = item.ReferenceSystems.Select(s => s.FromDto()).ToList(),
				BeaconReferences = item.Beacons.Select(s => s.FromDto()).ToList(),
				SelectedBeaconId = item.SelectedBeaconId
			};
		}

		/// <summary>
		/// The scalar fields go in the initializer and everything else is assigned afterwards. Each
		/// statement sets a separate field, so the order of these steps does not affect the result.
		/// </summary>
		public static UsblCalProcessingConfigDto ToDto(this UsblCalProcessingConfig item)
		{
			var dtoItem = new UsblCalProcessingConfigDto()
			{
				Name = item.Name, Description = item.Description, ApplyPitchRoll = item.ApplyPitchRoll,
				IsFinalized = item.IsFinalized,
				UsblLeverArm = item.UsblLeverArm.ToDto(), UsblSystemOffsets = item.UsblSystemOffsets.ToDto()
			};
			// Each GUID and name pair is packed back into a DataSource message, which is the form
			// the method above unpacks.
			dtoItem.UsblSystemDataSource = new NavViewCore.Protobuf.Observations.DataSource{ Id = item.UsblSystemDataSourceId.ToString(), Name = item.UsblSystemDataSourceName};
			dtoItem.ElevationSystemDataSource = new NavViewCore.Protobuf.Observations.DataSource{ Id = item.ElevationSystemDataSourceId.ToString(), Name = item.ElevationSystemDataSourceName };
			dtoItem.HeadingSystemDataSource = new NavViewCore.Protobuf.Observations.DataSource{ Id = item.HeadingSystemDataSourceId.ToString(), Name = item.HeadingSystemDataSourceName };
			dtoItem.PitchRollSystemDataSource = new NavViewCore.Protobuf.Observations.DataSource{ Id = item.PitchRollSystemDataSourceId.ToString(), Name = item.PitchRollSystemDataSourceName };
			dtoItem.ElevationSourceLeverArm = item.ElevationSourceLeverArm.ToDto();
			dtoItem.HeadingCMinusO = item.HeadingCMinusO.DecimalDegrees;
			dtoItem.PitchCMinusO = item.PitchCMinusO.DecimalDegrees;
			dtoItem.RollCMinusO = item.RollCMinusO.DecimalDegrees;
			dtoItem.CalculateHeading = item.CalculateHeading;
			dtoItem.CalculatePitchRoll = item.CalculatePitchRoll;
			dtoItem.CalculateScale = item.CalculateScale;
			dtoItem.SelectedBeaconId = item.SelectedBeaconId;
			// The repeated fields are appended with AddRange because they cannot be assigned.
			// Element order follows the source lists.
			dtoItem.Stations.AddRange(item.StationDataConfigList.Select(s => s.ToDto()));
			dtoItem.Beacons.AddRange(item.BeaconReferences.Select(s => s.ToDto()));
			dtoItem.ReferenceSystems.AddRange(item.ReferenceSystems.Select(s => s.ToDto()));

			return dtoItem;
		}

		/// <summary>
		/// Splits the combined message into a tuple, with the control config first and the
		/// processing config second. Each part uses its own FromDto above.
		/// </summary>
		public static (UsblCalControlConfig control, UsblCalProcessingConfig processing) FromDto(this CombinedUsblCalConfig dto)
		{
			var control = dto.ControlConfig.FromDto();
			var calConfig = dto.CalConfig.FromDto();

			return (control, calConfig);
		}

		/// <summary>
		/// This extension is called on the control config and takes the processing config as its
		/// second argument. Both are packed into a single message.
		/// </summary>
		public static CombinedUsblCalConfig ToDto(this UsblCalControlConfig controlConfig, UsblCalProcessingConfig processingConfig)
		{
			return new CombinedUsblCalConfig
			{
				CalConfig = processingConfig.ToDto(),
				ControlConfig = controlConfig.ToDto(),
			};
		}

		/// <summary>
		/// Select is deferred, so these conversions have not run when the constructor receives the
		/// three queries. They execute whenever the sequences are enumerated.
		/// </summary>
		public static AvailableUsblCalData FromDto(this AvailableDataDto dto)
		{
			var calcs = dto.Calcs.Select(s => s.FromDto());
			var usbl = dto.Usbl.Select(s => s.FromDto());
			var beaconInfos = dto.BeaconCodes.Select(s => s.FromDto());

			return new AvailableUsblCalData(calcs, usbl, beaconInfos);
		}

		/// <summary>
		/// Unlike FromDto, the three sequences are enumerated immediately here, because AddRange
		/// copies them into the message's repeated fields.
		/// </summary>
		public static AvailableDataDto ToDto(this AvailableUsblCalData data)
		{
			var result = new AvailableDataDto();

			result.Calcs.AddRange(data.VesselCalcs.Select(s => s.ToDto()));
			result.Usbl.AddRange(data.UsblSources.Select(s => s.ToDto()));
			result.BeaconCodes.AddRange(data.BeaconCodes.Select(s => s.ToDto()));

			return result;
		}

		/// <summary>
		/// A vessel calc carries four lists of vessel data sources (heading, pitch/roll, elevation,
		/// 2D position), and each list is converted element by element.
		/// </summary>
		public static VesselCalcDto ToDto(this VesselCalc item)
		{
			var result = new VesselCalcDto()
			{
				CalcId = item.Id.ToString(), CalcName = item.Name
			};

			result.Heading.AddRange(item.Heading.Select(s => s.ToDto()));
			result.PitchRoll.AddRange(item.PitchRoll.Select(s => s.ToDto()));
			result.Elevation.AddRange(item.Elevation.Select(s => s.ToDto()));
			result.Geographic2D.AddRange(item.Geographic2D.Select(s => s.ToDto()));

			return result;
		}

		public static VesselCalc FromDto(this VesselCalcDto item)
		{
			// The calc id must be GUID text. The four lists are then appended in the same order
			// ToDto writes them.
			var result = new VesselCalc(new System.Guid(item.CalcId), item.CalcName);

			result.Heading.AddRange(item.Heading.Select(s => s.FromDto()));
			result.PitchRoll.AddRange(item.PitchRoll.Select(s => s.FromDto()));
			result.Elevation.AddRange(item.Elevation.Select(s => s.FromDto()));
			result.Geographic2D.AddRange(item.Geographic2D.Select(s => s.FromDto()));

			return result;
		}

		/// <summary>
		/// The three C-O angles are sent as decimal degrees. Both GUIDs are stringified with the
		/// default format that FromDto parses back.
		/// </summary>
		public static VesselDataSourceDto ToDto(this VesselDataSourceReference item)
		{
			var result = new VesselDataSourceDto()
			{
				Id = item.Id.ToString(), Name = item.Name, HeadingCMinusO = item.HeadingCMinusO.DecimalDegrees,
				PitchCMinusO = item.PitchCMinusO.DecimalDegrees, RollCMinusO = item.RollCMinusO.DecimalDegrees,
				LeverArm = item.LeverArm.ToDto(),
				RawDataId = item.RawDataId.ToString()
			};

			return result;
		}

		public static VesselDataSourceReference FromDto(this VesselDataSourceDto item)
		{
			// Both Id and RawDataId are parsed as GUIDs, so a message with either one empty or
			// malformed throws FormatException.
			var result = new VesselDataSourceReference(new System.Guid(item.Id))
			{
				Name = item.Name, HeadingCMinusO = Angle.FromDegrees(item.HeadingCMinusO),
				RollCMinusO = Angle.FromDegrees(item.RollCMinusO),
				PitchCMinusO = Angle.FromDegrees(item.PitchCMinusO), RawDataId = new System.Guid(item.RawDataId),
				LeverArm = item.LeverArm.FromDto()
			};

			return result;
		}

		public static UsblDataSourceReference FromDto(this UsblDataSourceDto item)
		{
			// The lever arm and system offsets go through their own conversions, and the id must
			// be GUID text.
			return new UsblDataSourceReference(new System.Guid(item.Id))
				{ Name = item.Name, LeverArm = item.LeverArm.FromDto(), SystemOffsets = item.SystemOffsets.FromDto() };
		}

		/// <summary>
		/// Only the name and address describe an available beacon, and both are copied as they are.
		/// </summary>
		public static ViewModels.AvailableBeaconInfo FromDto(this BeaconInfoDto item)
		{
			return new ViewModels.AvailableBeaconInfo()
			{
				Name = item.Name, Address = item.Address
			};
		}

		public static UsblDataSourceDto ToDto(this UsblDataSourceReference item)
		{
			return new UsblDataSourceDto()
			{
				Id = item.Id.ToString(), LeverArm = item.LeverArm.ToDto(),
				Name = item.Name, SystemOffsets = item.SystemOffsets.ToDto()
			};
		}

		public static BeaconInfoDto ToDto(this ViewModels.AvailableBeaconInfo item)
		{
			return new BeaconInfoDto()
			{
				Name = item.Name, Address = item.Address
			};
		}

		/// <summary>
		/// Members are matched by name, so the mapping does not depend on the two enums sharing
		/// numeric values. Any other value, such as an undefined integer cast to the enum, throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static TimeStampLimitsDto ToDto(this DataArchive.DataAccess.TimeStampLimits item)
		{
			switch (item)
			{
				case DataArchive.DataAccess.TimeStampLimits.None:
					return TimeStampLimitsDto.None;
				case DataArchive.DataAccess.TimeStampLimits.StartIsStart:
					return TimeStampLimitsDto.StartIsStart;
				case DataArchive.DataAccess.TimeStampLimits.EndIsEnd:
					return TimeStampLimitsDto.EndIsEnd;
				case DataArchive.DataAccess.TimeStampLimits.Both:
					return TimeStampLimitsDto.Both;
				default:
					throw new System.ArgumentOutOfRangeException(nameof(item), item, null);
			}
		}

		/// <summary>
		/// This mirrors the switch above in the other direction and throws in the same way for
		/// values outside the four known members.
		/// </summary>
		public static DataArchive.DataAccess.TimeStampLimits FromDto(this TimeStampLimitsDto dto)
		{
			switch (dto)
			{
				case TimeStampLimitsDto.None:
					return DataArchive.DataAccess.TimeStampLimits.None;
				case TimeStampLimitsDto.StartIsStart:
					return DataArchive.DataAccess.TimeStampLimits.StartIsStart;
				case TimeStampLimitsDto.EndIsEnd:
					return DataArchive.DataAccess.TimeStampLimits.EndIsEnd;
				case TimeStampLimitsDto.Both:
					return DataArchive.DataAccess.TimeStampLimits.Both;
				default:
					throw new System.ArgumentOutOfRangeException(nameof(dto), dto, null);
			}
		}

		/// <summary>
		/// The message starts from the raw observation. The created and modified times both take
		/// the observation's UTC time, and IsUsed starts as true until an edit says otherwise.
		/// </summary>
		public static UsblEx ToDto(this Models.UsblObsWithEx item)
		{
			var result = new UsblEx()
			{
				UsblObsId = item.Obs.Id, Code = item.Obs.Code, UtcTime = item.Obs.UtcTime.ToTimestamp(),
				CreatedTime = item.Obs.UtcTime.ToTimestamp(),
				ModifiedTime = item.Obs.UtcTime.ToTimestamp(), IsUsed = true,
				XValue = item.Obs.X, YValue = item.Obs.Y, ZValue = item.Obs.Z, UsblReference = item.Obs.UsblReference
			};
			// A raw sigma is copied only when it has a value. When it is null, the message field
			// keeps its default.
			if (item.Obs.SigmaX.HasValue)
			{
				result.SigmaX = item.Obs.SigmaX.Value;
			}
			if (item.Obs.SigmaY.HasValue)
			{
				result.SigmaY = item.Obs.SigmaY.Value;
			}
			if (item.Obs.SigmaZ.HasValue)
			{
				result.SigmaZ = item.Obs.SigmaZ.Value;
			}

			// An edit record overrides the raw values. For example, a raw SigmaX of 0.5 with an
			// edited SigmaX of 0.2 sends 0.2, while a null edited SigmaX leaves 0.5 in place. The
			// modified time becomes the edit's LastModified.
			if (item.Ex != null)
			{
				// A null Rejected counts as not rejected, so only an explicit true marks the
				// observation unused.
				if (item.Ex.Rejected.GetValueOrDefault())
				{
					result.IsUsed = false;
				}
				if (item.Ex.SigmaX.HasValue)
				{
					result.SigmaX = item.Ex.SigmaX.Value;
				}
				if(item.Ex.SigmaY.HasValue)
				{
					result.SigmaY = item.Ex.SigmaY.Value;
				}
				if(item.Ex.SigmaZ.HasValue)
				{
					result.SigmaZ = item.Ex.SigmaZ.Value;
				}
				result.ModifiedTime = item.Ex.LastModified.ToTimestamp();
			}

			return result;
		}

		/// <summary>
		/// The UsblReference travels as a raw int and is matched against the protobuf enum values.
		/// Any number outside Vessel, GridNorth and TrueNorth throws rather than being mapped to
		/// a default.
		/// </summary>
		private static NavViewCore.Observations.UsblReference FromDto(this int dtoRef)
		{
			switch (dtoRef)
			{
				case (int)NavViewCore.Protobuf.Observations.UsblReference.Vessel:
					return NavViewCore.Observations.UsblReference.Vessel;
				case (int)NavViewCore.Protobuf.Observations.UsblReference.GridNorth:
					return NavViewCore.Observations.UsblReference.GridNorth;
				case (int)NavViewCore.Protobuf.Observations.UsblReference.TrueNorth:
					return NavViewCore.Observations.UsblReference.TrueNorth;
				default:
					throw new System.ArgumentOutOfRangeException(nameof(dtoRef), dtoRef, null);
			}
		}

		/// <summary>
		/// Each length is converted with ToLengthFromDbValue, and the timestamps become DateTimes
		/// through the protobuf Timestamp conversion. The raw int UsblReference goes through the
		/// private mapper above, which throws on unknown numbers.
		/// </summary>
		public static Models.UsblObservationEx FromDto(this UsblEx dto)
		{
			return new Models.UsblObservationEx()
			{
				Code = dto.Code,
				SigmaX = dto.SigmaX.ToLengthFromDbValue(), SigmaY = dto.SigmaY.ToLengthFromDbValue(),
				SigmaZ = dto.SigmaZ.ToLengthFromDbValue(),
				XValue = dto.XValue.ToLengthFromDbValue(),
				YValue = dto.YValue.ToLengthFromDbValue(), ZValue = dto.ZValue.ToLengthFromDbValue(),
				UsblReference = dto.UsblReference.FromDto(),
				CreatedTime = dto.CreatedTime.ToDateTime(), ModifiedTime = dto.ModifiedTime.ToDateTime(),
				UtcTime = dto.UtcTime.ToDateTime(),
				IsUsed = dto.IsUsed, UsblObsId = dto.UsblObsId
			};
		}

		/// <summary>
		/// This reads a database row directly with no edit applied, so the created, modified and
		/// observation times all equal UtcTime. IsUsed is the negation of Rejected, with null
		/// counting as used.
		/// </summary>
		public static Models.UsblObservationEx ExFromDb(this DataArchive.DataModels.UsblObs dto)
		{
			return new Models.UsblObservationEx()
			{
				Code = dto.Code,
				SigmaX = dto.SigmaX.ToLengthFromDbValue(), SigmaY = dto.SigmaY.ToLengthFromDbValue(),
				SigmaZ = dto.SigmaZ.ToLengthFromDbValue(),
				XValue = dto.X.ToLengthFromDbValue(),
				YValue = dto.Y.ToLengthFromDbValue(), ZValue = dto.Z.ToLengthFromDbValue(),
				UsblReference = dto.UsblReference.FromDto(),
				CreatedTime = dto.UtcTime, ModifiedTime = dto.UtcTime,
				UtcTime = dto.UtcTime,
				IsUsed = !dto.Rejected.GetValueOrDefault(), UsblObsId = dto.Id
			};
		}

		/// <summary>
		/// Client changes become an edit record: IsUsed true is stored as Rejected false. The
		/// sigmas pass through unchanged, including any nulls.
		/// </summary>
		public static DataArchive.DataModels.UsblObsEx FromDto(this UsblExChanges dto)
		{
			return new DataArchive.DataModels.UsblObsEx
			{
				UsblObsId = dto.UsblObsId, SigmaX = dto.SigmaX, SigmaY = dto.SigmaY, SigmaZ = dto.SigmaZ,
				Rejected = !dto.IsUsed
			};
		}
	}
}
