/*
 * Edits how a Lodestar system switches between position aiding sources, and holds the per-source
 * aiding settings for SUSBL, XPOS and GPS. The switching method, depth and source properties read
 * and write the aiding config's SwitchingConfig directly. Each source's settings are edited
 * through its own child view model built from the same aiding config. Change checks and saving run
 * over those three children in a fixed order, and reverting rebuilds all three from the model.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// Pairs a switching method with the label shown for it, so a list can display readable names
    /// while binding to the enum value.
    /// </summary>
    class SwitchingMethodRef: BindableObject
    {
        public SwitchingMethodRef(SwitchingMethod method, string name)
        {
            Method = method;
            Name = name;
        }
        
        public SwitchingMethod Method { get; }
        
        public string Name { get; }
    }

    class PositionAidingSwitchingViewModel : SaveableScreenAsync
    {
        private readonly LodestarSystem system;
        private LodestarAidingConfig lodestarAidingConfig;

        /// <summary>
        /// Shown with OK, Cancel and Apply buttons, unlike the device screens whose default is
        /// none.
        /// </summary>
        public PositionAidingSwitchingViewModel(LodestarAidingConfig config, LodestarSystem system) : base(DialogButtons.OkCancelApply)
        { 
            lodestarAidingConfig = config;
            this.system = system;

            // The three sources a user can pick for surface, subsea or manual selection.
            AvailableSources = new BindableCollection<PositionAidingSection>()
            {
                PositionAidingSection.GPS,
                PositionAidingSection.SUSBL,
                PositionAidingSection.XPOS
            };

            AvailableSwitchingMethods = new BindableCollection<SwitchingMethodRef>()
            {
                new SwitchingMethodRef(SwitchingMethod.Disable, "Disabled"),
                new SwitchingMethodRef(SwitchingMethod.Manual, "Manual"),
                new SwitchingMethodRef(SwitchingMethod.ElevationThreshold, "Elevation Threshold"),
                new SwitchingMethodRef(SwitchingMethod.PriortySurface, "Priority Surface"),
                new SwitchingMethodRef(SwitchingMethod.PrioritySubsea, "Priority Subsea"),
            };

            // All three children receive the one aiding config and system that this screen edits.
            SUsblAidingConfigViewModel = new SUsblAidingConfigViewModel(lodestarAidingConfig, system);
            XPosAidingConfigViewModel = new XPosAidingConfigViewModel(lodestarAidingConfig, system);
            GpsAidingConfigViewModel = new GpsAidingConfigViewModel(lodestarAidingConfig, system);
        }

        public BindableCollection<PositionAidingSection> AvailableSources { get; }
        public BindableCollection<SwitchingMethodRef> AvailableSwitchingMethods { get; }

        /// <summary>
        /// Read on each access rather than cached, so it reflects whatever SwitchingConfig the
        /// aiding config currently holds.
        /// </summary>
        private PositionAidingSwitchingConfig switchConfig => lodestarAidingConfig.SwitchingConfig;

        public SwitchingMethod SwitchingMethod
        {
            get => switchConfig.SwitchingMethod;
            // There is no equality guard: every assignment writes the config and raises notices
            // for the three flags derived from the method, so views bound to those flags read them
            // again.
            set
            {
                switchConfig.SwitchingMethod = value;
                NotifyOfPropertyChange(nameof(SwitchingMethod));
                NotifyOfPropertyChange(nameof(IsElevationThreshold));
                NotifyOfPropertyChange(nameof(IsAuto));
                NotifyOfPropertyChange(nameof(IsManual));
            }
        }

        public Length SwitchDepth
        {
            get => switchConfig.SwitchDepth;
            set
            {
                // Uses Length.Equals, so an unchanged depth neither rewrites the config nor raises
                // a notification.
                if (value.Equals(switchConfig.SwitchDepth))
                {
                    return;
                }
                switchConfig.SwitchDepth = value;
                NotifyOfPropertyChange(nameof(SwitchDepth));
            }
        }

        public bool IsElevationThreshold => SwitchingMethod == SwitchingMethod.ElevationThreshold;

        public PositionAidingSection SurfaceSource
        {
            get => switchConfig.SurfaceSource;
            set
            {
                if (value == switchConfig.SurfaceSource)
                {
                    return;
                }
                switchConfig.SurfaceSource = value;
                
                NotifyOfPropertyChange(nameof(SurfaceSource));
            }
        }

        public PositionAidingSection SubseaSource
        {
            get => switchConfig.SubseaSource;
            set
            {
                if (value == switchConfig.SubseaSource)
                {
                    return;
                }
                switchConfig.SubseaSource = value;
                
                NotifyOfPropertyChange(nameof(SubseaSource));
            }
        }

        public PositionAidingSection ManualSource
        { 
            get => switchConfig.ManualSource;
            set {
                if (value == switchConfig.ManualSource)
                {
                    return;
                }
                switchConfig.ManualSource = value;
                
                NotifyOfPropertyChange(nameof(ManualSource));
            }
        }

        public bool IsManual => SwitchingMethod == SwitchingMethod.Manual;

        /// <summary>
        /// True for the three automatic methods and false for Disable and Manual. For example,
        /// ElevationThreshold makes both IsAuto and IsElevationThreshold true with IsManual false,
        /// while Disable leaves all three false.
        /// </summary>
        public bool IsAuto => 
            SwitchingMethod == SwitchingMethod.PrioritySubsea
            || SwitchingMethod == SwitchingMethod.ElevationThreshold
            || SwitchingMethod == SwitchingMethod.PriortySurface;

        private SUsblAidingConfigViewModel susblAidingConfigViewModel;
        public SUsblAidingConfigViewModel SUsblAidingConfigViewModel
        {
            get => susblAidingConfigViewModel;
            set
            {
                if (susblAidingConfigViewModel == value)
                {
                    return;
                }
                susblAidingConfigViewModel = value;
                NotifyOfPropertyChange(nameof(SUsblAidingConfigViewModel));
            }
        }
        
        private XPosAidingConfigViewModel xPosAidingConfigViewModel;

        public XPosAidingConfigViewModel XPosAidingConfigViewModel
        {
            get => xPosAidingConfigViewModel;
            set
            {
                if (xPosAidingConfigViewModel == value)
                {
                    return;
                }
                xPosAidingConfigViewModel = value;
                NotifyOfPropertyChange(nameof(XPosAidingConfigViewModel));
            }
        }

        private GpsAidingConfigViewModel gpsAidingConfigViewModel;
        public GpsAidingConfigViewModel GpsAidingConfigViewModel
        {
            get => gpsAidingConfigViewModel;
            set
            {
                if(gpsAidingConfigViewModel == value)
                {
                    return;
                }
                gpsAidingConfigViewModel = value;
                NotifyOfPropertyChange(nameof(GpsAidingConfigViewModel));
            }
        }

        /// <summary>
        /// Creates fresh child view models from the current aiding config; each setter sees a new
        /// instance and notifies, so bound child views are replaced.
        /// </summary>
        private void UpdateFromModel()
        {
            SUsblAidingConfigViewModel = new SUsblAidingConfigViewModel(lodestarAidingConfig, system);
            XPosAidingConfigViewModel = new XPosAidingConfigViewModel(lodestarAidingConfig, system);
            GpsAidingConfigViewModel = new GpsAidingConfigViewModel(lodestarAidingConfig, system);
        }
        
        /// <summary>
        /// Checks SUSBL, then GPS, then XPOS, and stops at the first child that reports changes.
        /// </summary>
        public override bool HasChanges()
        {
            if (SUsblAidingConfigViewModel.HasChanges())
            {
                return true;
            }

            if (GpsAidingConfigViewModel.HasChanges())
            {
                return true;
            }

            if (XPosAidingConfigViewModel.HasChanges())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves changed children one after another in the order SUSBL, XPOS, GPS. Nothing is
        /// caught here, so an exception from one child ends the save before the later children and
        /// reaches the caller.
        /// </summary>
        public override async Task SaveChangesAsync()
        {
            if (SUsblAidingConfigViewModel.HasChanges())
            {
                await SUsblAidingConfigViewModel.SaveChangesAsync();
            }

            if (XPosAidingConfigViewModel.HasChanges())
            {
                await XPosAidingConfigViewModel.SaveChangesAsync();
            }

            if (GpsAidingConfigViewModel.HasChanges())
            {
                await GpsAidingConfigViewModel.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Only the three child view models are rebuilt; the switching settings live in the config
        /// itself and this method does not touch them.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel();
        }
    }
}
