/*
 * Exposes a GraphicsConfig to the settings UI. The line and text settings get their own view
 * models wrapping the nested configs. The scaling, speed, length and buffer values read and write
 * the GraphicsConfig passed in directly, without raising change notifications.
 */
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.Maps.ViewModels;
namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    internal class GraphicsConfigViewModel : Screen
    {
        private readonly GraphicsConfig config;
        public GraphicsConfigViewModel(GraphicsConfig config)
        {
            // Kept so the pass-through properties edit this same instance.
            this.config = config;
            DisplayName = "Graphics";
            LineConfig = new LineGraphicConfigViewModel(config.LineConfig);
            TextConfig = new TextGraphicConfigViewModel(config.TextConfig);
        }
        public LineGraphicConfigViewModel LineConfig { get; }
        public TextGraphicConfigViewModel TextConfig { get; }
        public bool ScaleWithSpeed
        {
            get { return config.ScaleWithSpeed; }
            set { config.ScaleWithSpeed = value; }
        }
        public Speed NominalSpeed
        {
            get { return config.NominalSpeed; }
            set { config.NominalSpeed = value; }
        }
        public Length NominalLength
        {
            get { return config.NominalLength; }
            set { config.NominalLength = value; }
        }
        public Length ReferenceBuffer
        {
            get { return config.ReferenceBuffer; }
            set { config.ReferenceBuffer = value; }
        }
    }
}
