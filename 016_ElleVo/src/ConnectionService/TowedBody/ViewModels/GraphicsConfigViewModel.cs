/*
 * Graphics settings page for a towed body, titled "Graphics", that wraps the line and text parts
 * of a GraphicsConfig in their own view models.
 */
using Caliburn.Micro;
using ElleVo.ConnectionService.TowedBody.Models;
using ElleVo.Maps.ViewModels;

namespace ElleVo.ConnectionService.TowedBody.ViewModels
{
    internal class GraphicsConfigViewModel : Screen
    {
        public GraphicsConfigViewModel(GraphicsConfig config)
        {
            DisplayName = "Graphics";
            LineConfig = new LineGraphicConfigViewModel(config.LineConfig);
            TextConfig = new TextGraphicConfigViewModel(config.TextConfig);
        }

        public LineGraphicConfigViewModel LineConfig { get; }

        public TextGraphicConfigViewModel TextConfig { get; }
    }
}
