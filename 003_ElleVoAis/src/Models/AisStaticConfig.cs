/*
 * Pairs one vessel's graphic settings with its 2D and 3D visual objects, both created from the
 * given file sync service. Construction and UpdateConfig both push the settings' 2D and 3D
 * sections into those visuals, and UpdateConfig then raises ConfigChanged. FromXElement changes
 * the current Config object in place without reapplying it to the visuals.
 */
using System;
using System.Xml.Linq;
using ElleVo.Framework.Framework;
using ElleVo.Maps;
using ElleVo.NavViewCore.Visualizations;

namespace ElleVo.Ais.Models
{
    internal class AisStaticConfig
    {
        /// <summary>
        /// Builds a default target config that carries only the MMSI, so the visuals start from
        /// default settings.
        /// </summary>
        public AisStaticConfig(uint mmsi, IFileSyncService fileService)
            :this(new AisTargetGraphicConfig(){MMSI = mmsi}, fileService)
        { }

        public AisStaticConfig(AisTargetGraphicConfig config, IFileSyncService fileService)
        {
            this.ObjectGraphics2D = new ObjectGraphics2D(fileService);
            this.Visual3DObject = new Visual3DObject(fileService);
            this.Config = config;
            // ApplyConfig calls into both visual objects, so it must run after both are created.
            this.ApplyConfig();
        }

        public XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;

            Config.FromXElement(element);
        }

        public AisTargetGraphicConfig Config { get; private set; }
        /// <summary>
        /// MMSI reads through Config, so it follows whichever config UpdateConfig installed last.
        /// </summary>
        public UInt32 MMSI { get { return Config.MMSI; } }
        public ObjectGraphics2D ObjectGraphics2D { get; set; }
        public Visual3DObject Visual3DObject { get; set; }

        public event EventHandler<EventArgs> ConfigChanged;

        private void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateConfig(AisTargetGraphicConfig config)
        {
            this.Config = config;
            this.ApplyConfig();
            // The event is raised last, so handlers see the visuals already updated with the new
            // config.
            this.NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
            ObjectGraphics2D.UpdateConfig(Config.ObjectGraphics2DConfig);
            Visual3DObject.UpdateConfig(Config.Visual3DObjectConfig);
        }

        public void Cleanup()
        {
        }
    }
}
