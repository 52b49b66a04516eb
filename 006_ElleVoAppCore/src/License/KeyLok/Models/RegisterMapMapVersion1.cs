/*
 * Applies a license from the current register layout. The app's product type picks which
 * six-register product block is read into a fresh RegisterModel. The static ApplyLicense then
 * checks the Enabled option and the maintenance date against the build timestamp. Only when both
 * pass does it set the vehicle limit and map the first two feature words onto AppFeaturesClass. It
 * returns false at the first failed check.
 */
using System;
using ElleVo.Configuration.License;

namespace ElleVo.AppCore.License.KeyLok.Models
{
	internal class RegisterMapMapVersion1 : IRegisterMapVersion
	{
		public RegisterMapMapVersion1(DongleApi dongleApi)
		{
			DongleApi = dongleApi;
		}

		private DongleApi DongleApi { get; }

		public bool ApplyLicense(AppConfiguration appConfiguration)
		{
			// A new model on each call means no register values carry over between polls.
			var model = new RegisterModel();
			
			switch (appConfiguration.ProductType)
			{
				case ProductType.Nav:
				{
					model.ReadNavView(DongleApi);
					return ApplyLicense(appConfiguration, model.NavViewProduct);
				}
				case ProductType.Rig:
				{
					model.ReadRigNav(DongleApi);
					return ApplyLicense(appConfiguration, model.RigNavProduct);
				}
				case ProductType.QC:
				{
					model.ReadQcView(DongleApi);
					return ApplyLicense(appConfiguration, model.QcViewProduct);
				}
				case ProductType.DualRigStar:
				{
					model.ReadInfinityView(DongleApi);
					return ApplyLicense(appConfiguration, model.InfinityViewProduct);
				}
				case ProductType.Gnss:
				{
					model.ReadGnssView(DongleApi);
					return ApplyLicense(appConfiguration, model.GnssViewProduct);
				}
				case ProductType.Pems:
				{
					model.ReadPems(DongleApi);
					return ApplyLicense(appConfiguration, model.PemsProduct);
				}
				// Core reads the metrology calculator register as well, but only the NavView block
				// is applied to the configuration.
				case ProductType.Core:
				{
					model.ReadNavView(DongleApi);
					model.ReadMetrologyCalculator(DongleApi);
					return ApplyLicense(appConfiguration, model.NavViewProduct);
				}
				default:
					// Thrown for product types without a block here. DoQuery catches it and
					// reports "License Error".
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Also callable directly with an already-read product. Checks run in a fixed order, and
		/// each failed check returns false before any later fields are written.
		/// </summary>
		internal static bool ApplyLicense(AppConfiguration appConfiguration, NavViewProduct product)
		{
			appConfiguration.LicenseInfoClass.IsLicensed = product.Options.HasFlag(ProductOptions.Enabled);
			
			// When the product is not enabled, it returns before any maintenance or feature field
			// is written.
			if (!appConfiguration.LicenseInfoClass.IsLicensed)
				return false;

			appConfiguration.LicenseInfoClass.MaintenanceExpirationDate = product.MaintenanceEndDate;
			if (product.MaintenanceEndDate.HasValue)
			{
				// The end date is compared with when this build was made, not with the current
				// time. A build older than the end date keeps passing after that date; a newer
				// build fails.
				if (product.MaintenanceEndDate.Value < BuildInfo.BuildTimestampUtc)
				{
					appConfiguration.LicenseInfoClass.MaintenanceExpirationStatus = "Software maintenance has expired. This version was built after your expiry date.";
					return false;
				}
				else
				{
                    appConfiguration.LicenseInfoClass.MaintenanceExpirationStatus = "Ok";
				}
			}
			else
			{
				// Also sets LicenseStatus and LicenseError. After the false return, DoQuery
				// overwrites LicenseStatus with "License Invalid", but LicenseError keeps this
				// message.
				appConfiguration.LicenseInfoClass.MaintenanceExpirationStatus = "Software maintenance expiry date not found on dongle. Please contact Contoso Support.";
                appConfiguration.LicenseInfoClass.LicenseStatus = "License Error";
                appConfiguration.LicenseInfoClass.LicenseError = appConfiguration.LicenseInfoClass.MaintenanceExpirationStatus;
				return false;
			}

			// Zero means unrestricted. For example, a limit of 4 enables the restriction with a
			// count of 4.
			if (product.VehicleLimit > 0)
			{
				appConfiguration.AppFeaturesClass.HasVehicleCountRestriction = true;
				appConfiguration.AppFeaturesClass.VehicleRestrictionCount = product.VehicleLimit;
			}
			else
			{
				appConfiguration.AppFeaturesClass.HasVehicleCountRestriction = false;
				appConfiguration.AppFeaturesClass.VehicleRestrictionCount = 0;
			}
			
			appConfiguration.AppFeaturesClass.HasRealTimeIO = product.Features1.HasFlag(Features1.RealTimeDeviceIO);
			appConfiguration.AppFeaturesClass.HasNetworkServices = product.Features1.HasFlag(Features1.NetworkServices);
			appConfiguration.AppFeaturesClass.HasAnchorManagement = product.Features1.HasFlag(Features1.AnchorManagement);
			appConfiguration.AppFeaturesClass.HasAHV = product.Features1.HasFlag(Features1.AHV);
			appConfiguration.AppFeaturesClass.HasOrcaFlex = product.Features1.HasFlag(Features1.OrcaFlex);
			appConfiguration.AppFeaturesClass.HasIxmebex6G = product.Features1.HasFlag(Features1.Ixmebex6G);
			appConfiguration.AppFeaturesClass.HasAdcpProfiling = product.Features1.HasFlag(Features1.AdcpProfiling);
			appConfiguration.AppFeaturesClass.HasLaserProfiling = product.Features1.HasFlag(Features1.LaserProfiling);
			appConfiguration.AppFeaturesClass.HasPipelay = product.Features1.HasFlag(Features1.PipeLay);
			appConfiguration.AppFeaturesClass.HasLazyWaveRiserMonitoring = product.Features1.HasFlag(Features1.LazyWaveRiserMonitoring);
			appConfiguration.AppFeaturesClass.HasCableExitMonitoring = product.Features1.HasFlag(Features1.CableExitMonitoring);
			appConfiguration.AppFeaturesClass.HasPipeExitMonitoring = product.Features1.HasFlag(Features1.PipeExitMonitoring);
			appConfiguration.AppFeaturesClass.HasNodeDashboard = product.Features1.HasFlag(Features1.NodeDashboard);
			appConfiguration.AppFeaturesClass.HasMissionPlanning = product.Features1.HasFlag(Features1.MissionPlanning);
			appConfiguration.AppFeaturesClass.HasMissionControl = product.Features1.HasFlag(Features1.MissionControl);

			appConfiguration.AppFeaturesClass.HasAuv = product.Features2.HasFlag(Features2.Auv);
			appConfiguration.AppFeaturesClass.HasAdjustmentQc = product.Features2.HasFlag(Features2.AdjustmentQc);
			appConfiguration.AppFeaturesClass.HasUsblCalibration = product.Features2.HasFlag(Features2.UsblCalibration);
			appConfiguration.AppFeaturesClass.HasDvlCalibration = product.Features2.HasFlag(Features2.DvlCalibration);
			appConfiguration.AppFeaturesClass.HasGnssQc = product.Features2.HasFlag(Features2.VeriposQc);
			appConfiguration.AppFeaturesClass.HasDepthMonitoring = product.Features2.HasFlag(Features2.DepthMonitoring);
			appConfiguration.AppFeaturesClass.HasPoseEstimation = product.Features2.HasFlag(Features2.PoseEstimation);
			appConfiguration.AppFeaturesClass.HasSeismicQC = product.Features2.HasFlag(Features2.SeismicQC);
			appConfiguration.AppFeaturesClass.HasAssetManagement = product.Features2.HasFlag(Features2.AssetManagement);
			appConfiguration.AppFeaturesClass.HasSubseaStructures = product.Features2.HasFlag(Features2.SubseaStructures);
			appConfiguration.AppFeaturesClass.HasSimOps = product.Features2.HasFlag(Features2.SimOps);
			appConfiguration.AppFeaturesClass.HasWanNetworkServices = product.Features2.HasFlag(Features2.WanNetworkServices);
			appConfiguration.AppFeaturesClass.HasFlowit = product.Features2.HasFlag(Features2.Flowit);
			appConfiguration.AppFeaturesClass.HasVisualPosition = product.Features2.HasFlag(Features2.VisualPosition);

			// Reached only when the product is enabled and the maintenance date is present and not
			// earlier than the build time.
			return true;
		}
    }
}
