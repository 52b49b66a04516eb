/*
 * Top-level exclusion zone dialog with OK, Cancel and Apply. It holds a wrapper around a
 * separately built ExclusionZoneServiceConfig made from the service's config, plus an
 * ExclusionZoneConfigViewModel for the watch group. HasChanges and SaveChanges deal with the
 * service settings first and then delegate to the child, and both parts are rebuilt from the
 * service after a save or a revert.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.WatchRegions.Models;
using System;

namespace ElleVo.WatchRegions.ViewModels
{
    sealed class ExclusionZoneServiceConfigViewModel : PropertyChangedBase
    {
        public ExclusionZoneServiceConfigViewModel(ExclusionZoneServiceConfig config)
        {
            Config = config;
        }

        public ExclusionZoneServiceConfig Config { get; }

        /// <summary>
        /// Returns early when the value is unchanged, so a no-op set raises no notification.
        /// </summary>
        public bool IsEnabled
        {
            get => Config.IsEnabled;
            set
            {
                if (Config.IsEnabled == value)
                    return;
                Config.IsEnabled = value;
                NotifyOfPropertyChange();
            }
        }
    }

    class ExclusionZonesConfigViewModel : SaveableScreen
    {
        private readonly IExclusionZoneService service;
        private ExclusionZoneServiceConfigViewModel serviceConfig;
        private ExclusionZoneConfigViewModel _exclusionZoneConfigViewModel;
        private readonly IGuidanceObjectService _guidanceObjectService;
        private readonly IGuidanceServiceEx _guidanceService;

        public ExclusionZonesConfigViewModel(
            IExclusionZoneService service,
            IGuidanceObjectService guidanceObjectService,
            IGuidanceServiceEx guidanceService)
            : base(DialogButtons.OkCancelApply)
        {
            DisplayName = "Configure Exclusion Zones";

            this.service = service;
            _guidanceObjectService = guidanceObjectService;
            _guidanceService = guidanceService;

            UpdateFromModel();
        }

        public ExclusionZoneServiceConfigViewModel ServiceConfig
        {
            get => serviceConfig;
            set
            {
                if (serviceConfig == value)
                    return;
                serviceConfig = value;
                NotifyOfPropertyChange();
            }
        }

        public ExclusionZoneConfigViewModel ExclusionZoneConfigViewModel
        {
            get => _exclusionZoneConfigViewModel;
            set
            {
                _exclusionZoneConfigViewModel = value;
                NotifyOfPropertyChange();
            }
        }


        public void UpdateFromModel()
        {
            // Both parts are replaced, which discards unsaved edits in either of them.
            ServiceConfig = new ExclusionZoneServiceConfigViewModel(new ExclusionZoneServiceConfig(service.Config));
            ExclusionZoneConfigViewModel = new ExclusionZoneConfigViewModel(service, _guidanceObjectService, _guidanceService);
        }

        #region IChangeTrackingScreenEx
        /// <summary>
        /// Works because the wrapper holds its own newly constructed ExclusionZoneServiceConfig,
        /// not service.Config itself, so edits show up as a difference under Equals.
        /// </summary>
        public override bool HasChanges()
        {
            if (!service.Config.Equals(ServiceConfig.Config))
                return true;
            if (ExclusionZoneConfigViewModel.HasChanges())
                return true;
            return false;
        }

        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        public override void SaveChanges()
        {
            // The service settings are updated before the child saves, because the child reads
            // service.Config when it builds its LocalExclusionConfig.
            if (!service.Config.Equals(ServiceConfig.Config))
                service.UpdateConfig(ServiceConfig.Config);
            ExclusionZoneConfigViewModel.SaveChanges();
            // Rebuilds both parts from the service so that later change checks start from the
            // saved state.
            UpdateFromModel();
        }
        #endregion
    }
}
