/*
 * Imports user-defined column files into a USBL calibration. ImportCustom shows a progress window
 * and registers one beacon reference named "B09". It then copies the offsets and the attitude flag
 * from CustomSettings into the calibration config. Next it parses each file through
 * ImportHelpers.Import and turns every parsed row into a CustomEpoch, then passes the whole batch
 * to CalDbHelpers.AddCustomData. Rows are read by picking fields by FieldType, plus a localized
 * Name for positions, and every position goes through a single reprojector built from the custom
 * CRS. Any exception is shown in a message box and makes the import return null, and the progress
 * window is closed on every path.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataAccess;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.UsblCal.LocalizedResources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ElleVo.UsblCal.Models;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;

namespace ElleVo.UsblCal.Import
{
	public class ImportCustomData
	{
		/// <summary>
		/// Returns the same calibration instance it was given, mutated in place, or null when any
		/// step inside the try block throws. The token passed to the database step comes from the
		/// local token source, not from the method's parameters.
		/// </summary>
		public static async Task<UsblCalibration> ImportCustom(string[] fileNames, UsblCalibration calibration, ImportSettings settings, CustomSettings settings2,
			IQueryableDataService dataService, CancellationToken token, IProgress<string> progress)
		{
			using (var tokenSource = new CancellationTokenSource())
			{
				var cancellationToken = tokenSource.Token;

				// The dialog gets both the token and a command built from the same local token
				// source.
				var c = new CancelCommand(tokenSource);
				var progressVM = new ProgressDialogViewModel(cancellationToken, c) { DisplayName = @"Import Custom File" };

				// Keeps the progress window out of the taskbar and at a fixed size.
				var settingsPop = new Dictionary<string, object>
				{
					{ "ShowInTaskbar", false },
					{ "ResizeMode", ResizeMode.NoResize }
				};
				// The window is shown before the try block, so once work starts the finally block
				// closes it on success, on failure and on early return.
				IoC.Get<IWindowManager>().ShowWindow(progressVM, null, settingsPop);
				try
				{
					// Built once from the user-chosen CRS, with the working geodesy as target, and
					// reused for every row of every file.
					var reprojector = ReprojectorFactory.CreateFromCrs(settings2.Crs , Geodesy.Instance.Working, Geodesy.Instance);

					var beaconReferences = new List<BeaconReference>
					{
						new BeaconReference(new BeaconReferenceConfig{Address = "B09"})
					};

					// The configs returned by the persistence handler, not the in-memory ones, are
					// the ones added to the calibration config.
					var beaconReferenceConfigs = await calibration.PersistenceHandler.CreateBeaconsAsync(1, beaconReferences.Select(s => s.Config));

					calibration.Config.BeaconReferences.AddRange(beaconReferenceConfigs);

					calibration.SelectedBeacon = beaconReferences.First();
					// The list is rebuilt from the whole config list, so it mirrors every beacon
					// config, including any that existed before this import.
					calibration.BeaconReferences.Clear();
					calibration.BeaconReferences.AddRange(calibration.Config.BeaconReferences.Select(s => new BeaconReference(s)));

					// The lever arm and the system offsets both receive TransceiverOffset, each in
					// its own new Engineering3D.
					calibration.Config.UsblLeverArm = new Engineering3D(settings2.TransceiverOffset);
					calibration.Config.UsblSystemOffsets = new Engineering3D(settings2.TransceiverOffset);

					calibration.Config.ReferenceSystems.Add(new ReferenceSystemConfig(0));
					calibration.Config.ReferenceSystems.First().Offsets = settings2.ReferenceOffset;

					calibration.Config.ApplyPitchRoll = settings2.ApplyAttitudeDataToUsbl;

					var customEpochs = new List<CustomEpoch>();

					// Files are parsed one after another, and their epochs are kept in file order
					// and row order. A failure in any file or row aborts before AddCustomData, so
					// no epoch is written, although the beacon configs were already persisted.
					foreach (var file in fileNames)
					{
						var data = await ImportHelpers.Import(file, settings);

						customEpochs.AddRange(CustomEpochsFromImportedDataList(data, reprojector, settings2));
					}

					await CalDbHelpers.AddCustomData(customEpochs, settings2, dataService, calibration, progress, cancellationToken);

					return calibration;
				}
				catch (Exception e)
				{
					// After the message the method falls through to return null.
					MessageBox.Show(e.Message, "", MessageBoxButton.OK);
				}
				finally
				{
					progressVM.TryClose();
				}

				return null;
			}
		}

		/// <summary>
		/// Produces one epoch per parsed row in the same order. Empty input gives an empty list,
		/// and the first row that throws ends the whole conversion.
		/// </summary>
		private static IEnumerable<CustomEpoch> CustomEpochsFromImportedDataList(List<List<FieldDefinition>> data, IReprojector reprojector, CustomSettings settings)
		{
			var returnList = new List<CustomEpoch>();
			foreach (var line in data)
			{
				returnList.Add(CustomEpochFromImportedLine(line, reprojector, settings));
			}

			return returnList;
		}

		/// <summary>
		/// Each value comes from the first field that matches, so duplicate columns after the first
		/// are ignored. Some fields are mandatory and throw when absent, while others are optional
		/// and leave the epoch's default value.
		/// </summary>
		private static CustomEpoch CustomEpochFromImportedLine(IList<FieldDefinition> line, IReprojector reprojector, CustomSettings settings)
		{
			var customEpoch = new CustomEpoch();

			var time = line.FirstOrDefault(s => s.FieldType == FieldType.Time);
			var date = line.FirstOrDefault(s => s.FieldType == FieldType.Date);
			var dateTime = line.FirstOrDefault(s => s.FieldType == FieldType.DateTime);

			//File just has dates and times
			//Create one datetime
			var combinedDateTime = Common.Time.TimeController.UtcNow;
			// Without a Date column, the date part falls back to the current date from
			// TimeController.
			if (date != null)
			{
				combinedDateTime = (DateTime)date.Value;
			}

			// Only the clock part of the Time value is kept. For example, 14:05:30.125 becomes
			// hour 14, minute 5, second 30 and millisecond 125 on the chosen date, marked as UTC.
			if (time != null)
			{
				var time1 = (DateTime)time.Value;
				var time2 = new DateTime(combinedDateTime.Year, combinedDateTime.Month, combinedDateTime.Day, time1.Hour, time1.Minute, time1.Second, time1.Millisecond, DateTimeKind.Utc);
				customEpoch.UtcTime = time2;
			}
			else if (date != null)
			{
				// A Date without a Time gives midnight UTC on that date.
				customEpoch.UtcTime = new DateTime(combinedDateTime.Year, combinedDateTime.Month, combinedDateTime.Day, 0, 0, 0, DateTimeKind.Utc);
			}

			// A combined Date/Time column takes precedence over separate Date and Time columns.
			if (dateTime != null)
			{
				// SpecifyKind relabels the value as UTC without shifting its clock value.
				customEpoch.UtcTime = DateTime.SpecifyKind((DateTime)dateTime.Value, DateTimeKind.Utc);
			}

			// The projected pair is used only when both easting and northing are present.
			// Otherwise the latitude/longitude pair is needed, and its helper throws if either one
			// is missing, so a row must carry one complete pair.
			var beaconEasting = line.FirstOrDefault(s => s.FieldType == FieldType.Easting && s.Name == Strings.BeaconEasting);
			var beaconNorthing = line.FirstOrDefault(s => s.FieldType == FieldType.Northing && s.Name == Strings.BeaconNorthing);

			if (beaconEasting != null && beaconNorthing != null)
			{
				customEpoch.BeaconLocation = Geographic2DFromProjected(beaconEasting, beaconNorthing, reprojector);
			}
			else
			{
				var beaconLatitude = line.FirstOrDefault(s => s.FieldType == FieldType.Latitude && s.Name == Strings.BeaconLatitude);
				var beaconLongitude = line.FirstOrDefault(s => s.FieldType == FieldType.Longitude && s.Name == Strings.BeaconLongitude);

				customEpoch.BeaconLocation = Geographic2DFromGeographic(beaconLatitude, beaconLongitude, reprojector);
			}

			var beaconElevation = line.FirstOrDefault(s => s.FieldType == FieldType.Height && s.Name == Strings.BeaconElevation);

			// Elevation is mandatory because the height is kept separate from the 2D location.
			if (beaconElevation == null)
			{
				throw new Exception(@"Beacon Elevation is required for boxin/usbl cal data");
			}

			customEpoch.BeaconHeight = (Length)beaconElevation.Value;

			// Same rule as the beacon: a complete easting/northing pair wins, and otherwise
			// latitude and longitude must both be present.
			var referenceEasting = line.FirstOrDefault(s => s.FieldType == FieldType.Easting && s.Name == Strings.ReferenceEasting);
			var referenceNorthing = line.FirstOrDefault(s => s.FieldType == FieldType.Northing && s.Name == Strings.ReferenceNorthing);

			if (referenceEasting != null && referenceNorthing != null)
			{
				customEpoch.ReferenceLocation = Geographic2DFromProjected(referenceEasting, referenceNorthing, reprojector);
			}
			else
			{
				var referenceLatitude = line.FirstOrDefault(s => s.FieldType == FieldType.Latitude && s.Name == Strings.ReferenceLatitude);
				var referenceLongitude = line.FirstOrDefault(s => s.FieldType == FieldType.Longitude && s.Name == Strings.ReferenceLongitude);

				customEpoch.ReferenceLocation = Geographic2DFromGeographic(referenceLatitude, referenceLongitude, reprojector);
			}

			var referenceElevation = line.FirstOrDefault(s => s.FieldType == FieldType.Height && s.Name == Strings.ReferenceElevation);

			if (referenceElevation == null)
			{
				throw new Exception(@"Reference Elevation is required for boxin/usbl cal data");
			}

			customEpoch.ReferenceHeight = (Length)referenceElevation.Value;

			// The observed range is read only when UseRange is set.
			if (settings.UseRange)
			{
				var observedRange = line.FirstOrDefault(s => s.FieldType == FieldType.Length && s.Name == Strings.ObservedRange);
				customEpoch.ObservedRange = (Length)observedRange.Value;
			}

			var dX = line.FirstOrDefault(s => s.FieldType == FieldType.Length && s.Name == Strings.dX);
			var dY = line.FirstOrDefault(s => s.FieldType == FieldType.Length && s.Name == Strings.dY);
			var dZ = line.FirstOrDefault(s => s.FieldType == FieldType.Length && s.Name == Strings.dZ);

			// The offsets are set only as a complete triple. If any one is missing, all three keep
			// their defaults.
			if (dX != null && dY != null && dZ != null)
			{
				customEpoch.dX = (Length)dX.Value;
				customEpoch.dY = (Length)dY.Value;
				customEpoch.dZ = (Length)dZ.Value;
			}

			// Attitude fields are matched by FieldType alone, since GetCustomTypes offers only one
			// entry each for pitch, roll and heading.
			var vesselPitch = line.FirstOrDefault(s => s.FieldType == FieldType.Pitch);

			if (vesselPitch != null)
			{
				customEpoch.VesselPitch = (Angle)vesselPitch.Value;
			}

			var vesselRoll = line.FirstOrDefault(s => s.FieldType == FieldType.Roll);

			if (vesselRoll != null)
			{
				customEpoch.VesselRoll = (Angle)vesselRoll.Value;
			}

			var vesselHeading = line.FirstOrDefault(s => s.FieldType == FieldType.Heading);

			if (vesselHeading != null)
			{
				customEpoch.VesselHeading = (Angle)vesselHeading.Value;
			}

			// All four standard deviations take the same single UsblAccuracy value.
			customEpoch.SigmaX = settings.UsblAccuracy;
			customEpoch.SigmaY = settings.UsblAccuracy;
			customEpoch.SigmaZ = settings.UsblAccuracy;
			customEpoch.SigmaRange = settings.UsblAccuracy;

			return customEpoch;
		}

		/// <summary>
		/// Throws InvalidOperationException when a field is missing or of the wrong type. The pair
		/// is tagged with the reprojector's source CRS, and the reprojected result must be a
		/// Projected2D before it is converted to geographic coordinates.
		/// </summary>
		private static Geographic2D Geographic2DFromProjected(FieldDefinition easting, FieldDefinition northing, IReprojector reprojector)
		{
			if (easting == null || easting.FieldType != FieldType.Easting)
			{
				throw new InvalidOperationException();
			}
			if (northing == null || northing.FieldType != FieldType.Northing)
			{
				throw new InvalidOperationException();
			}
			var projected2D = new Projected2D((Length) easting.Value, (Length) northing.Value) { CrsCode = reprojector.SourceCrsId };

			return ((Projected2D)reprojector.Reproject(projected2D)).ToGeographic2D();
		}

		/// <summary>
		/// Throws NotImplementedException when latitude or longitude is missing or of the wrong
		/// type. As in the projected path, the reprojected result is cast to Projected2D before
		/// conversion.
		/// </summary>
		private static Geographic2D Geographic2DFromGeographic(FieldDefinition lat, FieldDefinition lon, IReprojector reprojector)
		{
			if (lat == null || lat.FieldType != FieldType.Latitude)
			{
				throw new NotImplementedException();
			}
			if (lon == null || lon.FieldType != FieldType.Longitude)
			{
				throw new NotImplementedException();
			}

			var geographic2D = new Geographic2D((Latitude) lat.Value, (Longitude) lon.Value, reprojector.SourceCrsId);

			return ((Projected2D)reprojector.Reproject(geographic2D)).ToGeographic2D();
		}

		/// <summary>
		/// Column choices offered for custom files. The position, elevation, range and offset
		/// entries use the same Strings names that row conversion matches on. Date, Time and
		/// Date/Time are matched only by FieldType, so their literal name has no effect on lookup.
		/// </summary>
		public static FieldDefinitionDataType[] GetCustomTypes()
		{
			return new FieldDefinitionDataType[]
			{
				new FieldDefinitionDataType {FieldType = FieldType.Date, Name = Strings.Date},
				new FieldDefinitionDataType {FieldType = FieldType.Time, Name = Strings.Time},
				new FieldDefinitionDataType {FieldType = FieldType.DateTime, Name = "Date/Time"},

				new FieldDefinitionDataType {FieldType = FieldType.Pitch, Name = Strings.VesselPitch },
				new FieldDefinitionDataType {FieldType = FieldType.Roll, Name = Strings.VesselRoll },
				new FieldDefinitionDataType {FieldType = FieldType.Heading, Name = Strings.VesselHeading },

				new FieldDefinitionDataType {FieldType = FieldType.Easting, Name = Strings.ReferenceEasting},
				new FieldDefinitionDataType {FieldType = FieldType.Northing, Name = Strings.ReferenceNorthing},
				new FieldDefinitionDataType {FieldType = FieldType.Height, Name = Strings.ReferenceElevation},
				new FieldDefinitionDataType {FieldType = FieldType.Latitude, Name = Strings.ReferenceLatitude},
				new FieldDefinitionDataType {FieldType = FieldType.Longitude, Name = Strings.ReferenceLongitude},

				new FieldDefinitionDataType {FieldType = FieldType.Easting, Name = Strings.BeaconEasting},
				new FieldDefinitionDataType {FieldType = FieldType.Northing, Name = Strings.BeaconNorthing},
				new FieldDefinitionDataType {FieldType = FieldType.Height, Name = Strings.BeaconElevation},
				new FieldDefinitionDataType {FieldType = FieldType.Latitude, Name = Strings.BeaconLatitude},
				new FieldDefinitionDataType {FieldType = FieldType.Longitude, Name = Strings.BeaconLongitude},

				new FieldDefinitionDataType {FieldType = FieldType.Length, Name = Strings.ObservedRange},
				new FieldDefinitionDataType {FieldType = FieldType.TravelTime, Name = Strings.TravelTime },
				new FieldDefinitionDataType {FieldType = FieldType.Length, Name = Strings.dX},
				new FieldDefinitionDataType {FieldType = FieldType.Length, Name = Strings.dY},
				new FieldDefinitionDataType {FieldType = FieldType.Length, Name = Strings.dZ},
				new FieldDefinitionDataType {FieldType = FieldType.Code, Name = Strings.BeaconCode},
				new FieldDefinitionDataType {FieldType = FieldType.Unused, Name = Strings.NotUsed},
			};
		}
	}
}
