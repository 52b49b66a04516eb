/*
 * Applies a license from the older register layout. It reads single registers at its nested map's
 * addresses and maps their bits onto AppConfiguration feature flags. NavView options are always
 * read, while the GNSS and mission planning registers are read only for the matching product type.
 * The return value is the NavView Enabled bit.
 */
using System;
using ElleVo.Configuration.License;

namespace ElleVo.AppCore.License.KeyLok.Models
{
	internal class RegisterMapMapVersion0 : IRegisterMapVersion
	{
		/// <summary>
		/// These addresses differ from the current layout's. Inside this class the nested name
		/// hides the outer KeyLokRegisterMap.
		/// </summary>
		private static class KeyLokRegisterMap
		{
			#region Register Addresses

			public const int MetrologyCalculatorOptions = 0;

			public const int NavViewOptions = 8;
			public const int NavViewVehicleRestrictionCount = 12;

			public const int GNSSViewFeatures = 0x539;

			public const int MissionPlaningFeatures = 0x07D0;

			#endregion

		}

		/// <summary>
		/// Bit flags of the NavView options register. For example, a value of 0x0013 sets Enabled,
		/// DeviceIO and VehicleRestricted.
		/// </summary>
		[Flags]
		public enum NavViewFeatures : ushort
		{
			None = 0,
			
			Enabled = 0x0001,
			DeviceIO = 0x0002,
			AHTRemote = 0x0004,
			AHTMaster = 0x0008,
			VehicleRestricted = 0x0010,
			NodeDashboard = 0x0020,
			RiserMonitor = 0x0040,
			DataRecording = 0x0080,
			AdcpProfiler = 0x0100,
			Gis = 0x0200,
			Pems = 0x0400,
			DepthMonitoring = 0x0800,

			Reserved1 = 0x1000,
			Reserved2 = 0x2000,
			Reserved3 = 0x4000,
			Reserved4 = 0x8000,
		}

		[Flags]
		public enum GnssViewFeatures : ushort
		{
			None = 0,
			
			Enabled = 0x0001,
		}

		[Flags]
		public enum MissionPlanningFeatures : ushort
		{
			None = 0,
			EnabledMonitoring = 0x01,
			EnabledPublishing = 0x02,
			EnabledScheduling = 0x04,
		}

		public RegisterMapMapVersion0(DongleApi dongleApi)
		{
			DongleApi = dongleApi;
		}

		private DongleApi DongleApi { get; }

		public bool ApplyLicense(AppConfiguration appConfiguration)
		{
			var navViewFeatures = (NavViewFeatures)DongleApi.ReadRegister(KeyLokRegisterMap.NavViewOptions);
			// Feature flags below are written even when Enabled is clear. Only the return value
			// reflects the Enabled bit.
			appConfiguration.LicenseInfoClass.IsLicensed = navViewFeatures.HasFlag(NavViewFeatures.Enabled);
			appConfiguration.AppFeaturesClass.HasRealTimeIO = navViewFeatures.HasFlag(NavViewFeatures.DeviceIO);
			appConfiguration.AppFeaturesClass.HasOrcaFlex = navViewFeatures.HasFlag(NavViewFeatures.DeviceIO);
			appConfiguration.AppFeaturesClass.HasAnchorManagement = navViewFeatures.HasFlag(NavViewFeatures.AHTMaster);
			appConfiguration.AppFeaturesClass.HasAHV = navViewFeatures.HasFlag(NavViewFeatures.AHTRemote);
			appConfiguration.AppFeaturesClass.HasVehicleCountRestriction = navViewFeatures.HasFlag(NavViewFeatures.VehicleRestricted);
			// The count register is read whether or not the VehicleRestricted bit is set.
			appConfiguration.AppFeaturesClass.VehicleRestrictionCount = DongleApi.ReadRegister(KeyLokRegisterMap.NavViewVehicleRestrictionCount);
			appConfiguration.AppFeaturesClass.HasNodeDashboard = navViewFeatures.HasFlag(NavViewFeatures.NodeDashboard);

			if (appConfiguration.ProductType == ProductType.Gnss)
			{
				var gnssViewFeatures = (GnssViewFeatures)DongleApi.ReadRegister(KeyLokRegisterMap.GNSSViewFeatures);
				appConfiguration.AppFeaturesClass.HasGnssQc = gnssViewFeatures.HasFlag(GnssViewFeatures.Enabled);
			}

			if (appConfiguration.ProductType == ProductType.DualRigStar)
			{
				// Scheduling maps to HasMissionPlanning and Publishing maps to HasMissionControl.
				var planningFeatures = (MissionPlanningFeatures)DongleApi.ReadRegister(KeyLokRegisterMap.MissionPlaningFeatures);
				appConfiguration.AppFeaturesClass.HasMissionPlanning = planningFeatures.HasFlag(MissionPlanningFeatures.EnabledScheduling);
				appConfiguration.AppFeaturesClass.HasMissionControl = planningFeatures.HasFlag(MissionPlanningFeatures.EnabledPublishing);
			}
			
			return appConfiguration.LicenseInfoClass.IsLicensed;
		}
	}
}
