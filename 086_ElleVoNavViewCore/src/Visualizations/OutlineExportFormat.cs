/*
 * Outline export formats GeoJSON, WKT and WKB, valued 0 to 2.
 */
namespace ElleVo.NavViewCore.Visualizations
{
    public enum OutlineExportFormat
    {
        GeoJson,
        WKT,
        WKB
    }
}
