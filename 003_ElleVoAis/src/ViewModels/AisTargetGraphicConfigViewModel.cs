using ElleVo.Ais.Models;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Visualizations.ViewModels;
using ElleVo.ResourceLibrary.Colors;

namespace ElleVo.Ais.ViewModels
{
    /// <summary>
    /// The primary view-model for configuring <see cref="AisTargetGraphicConfig"/>.
    /// </summary>
    internal class AisTargetGraphicConfigViewModel : SaveableScreen
    {
        /// <summary>
        /// Initializes new instance for <see cref="AisTargetGraphicConfigViewModel"/> class.
        /// </summary>
        public AisTargetGraphicConfigViewModel(AisTargetGraphicConfig config, IFileSyncService fileService, DialogButtons buttons = DialogButtons.None) : base(buttons)
        {
            // Reads and writes go straight to the given config, so edits apply at once.
            DisplayName = "Configure Graphics";
            Config = config;
            TextConfigVM = new TextGraphicConfigViewModel(Config.TextConfig);
            ObjectGraphics2DConfigViewModel = new ObjectGraphics2DConfigViewModel(Config.ObjectGraphics2DConfig, fileService, showDefault: true, showOutlineFromDimensions: true);
            Visual3DObjectConfigViewModel = new Visual3DObjectConfigViewModel(Config.Visual3DObjectConfig, fileService);
            RingsVM = new ConfigureRingsExViewModel(Config.Rings);
            RingGraphicsVM = new EntityConfigExViewModel(Config.RingGraphicsConfig);
        }

        /// <summary>
        /// Fluent setter; returns this instance so it can be chained after construction.
        /// </summary>
        public AisTargetGraphicConfigViewModel WithAisTarget(IAisTarget aisTarget)
        {
            AisTarget = aisTarget;
            return this;
        }

        public AisTargetGraphicConfig Config { get; }

        public IAisTarget AisTarget { get; private set; }

        /// <summary>
        /// Shows the target name when a target is attached and named; otherwise the configured
        /// MMSI.
        /// </summary>
        public string NameOrMmsi => AisTarget?.Name ?? MMSI.ToString();

        /// <summary>
        /// Gets or set the target's MMSI.
        /// </summary>
        public uint MMSI
        {
            get => Config.MMSI;

            set
            {
                if (Config.MMSI == value)
                    return;
                Config.MMSI = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets or set the user-defined display name.
        /// </summary>
        public string Tag
        {
            get => Config.DisplayName;

            set
            {
                if (Config.DisplayName == value)
                    return;
                Config.DisplayName = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets or set whether to show target's state metadata.
        /// </summary>
        public bool ShowVesselState
        {
            get => Config.ShowVesselState;

            set
            {
                if (Config.ShowVesselState == value)
                    return;
                Config.ShowVesselState = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets or set whether to show target's type metadata.
        /// </summary>
        public bool ShowVesselType
        {
            get => Config.ShowVesselType;

            set
            {
                if (Config.ShowVesselType == value)
                    return;
                Config.ShowVesselType = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets or set the metadata track history shown length.
        /// </summary>
        public int HistoryLength
        {
            get => Config.HistoryLength;
            set
            {
                if (Config.HistoryLength == value)
                    return;
                Config.HistoryLength = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Gets or set whether target uses default 3D graphics when available.
        /// </summary>
        public bool Default3DGraphic
        {
            // Custom3DGraphic is derived from this value, so both notices are raised.
            get => Config.Default3DGraphic;
            set
            {
                if (Config.Default3DGraphic == value)
                    return;
                Config.Default3DGraphic = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(nameof(Custom3DGraphic));
            }
        }

        /// <summary>
        /// Plain property with no change notice.
        /// </summary>
        public bool IsNewObject { get; set; }

        /// <summary>
        /// Gets or set whether target uses custom 3D graphics.
        /// </summary>
        public bool Custom3DGraphic => !Default3DGraphic;

        /// <summary>
        /// Gets the view-model for text configuration.
        /// </summary>
        public TextGraphicConfigViewModel TextConfigVM { get; }

        /// <summary>
        /// Gets the view-model for entity 2D graphics configuration.
        /// </summary>
        public ObjectGraphics2DConfigViewModel ObjectGraphics2DConfigViewModel { get; }

        /// <summary>
        /// Gets the view-model for 3D object graphics configuration.
        /// </summary>
        public Visual3DObjectConfigViewModel Visual3DObjectConfigViewModel { get; }

        /// <summary>
        /// Gets the view-model for configuring proximity rings for Ais target.
        /// </summary>
        public ConfigureRingsExViewModel RingsVM { get; }

        /// <summary>
        /// Gets the view-model for configuring graphics used for rendering of proximity rings for the target.
        /// </summary>
        public EntityConfigExViewModel RingGraphicsVM { get; }

        /// <summary>
        /// Always reports changes, and save and revert do nothing, since edits already sit in the
        /// config object.
        /// </summary>
        public override bool HasChanges()
        {
            return true;
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }
    }
}
