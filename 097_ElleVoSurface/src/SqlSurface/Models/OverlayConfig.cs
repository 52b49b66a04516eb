/*
 * Holds one settable integer, Dpi, and no behaviour.
 */
namespace ElleVo.Surface.SqlSurface.Models
{
    internal class OverlayConfig
    {
        public int Dpi { get; set; }
    }
}
