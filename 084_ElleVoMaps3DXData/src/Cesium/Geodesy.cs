/*
 * Two integer codes that name a scene's source coordinate reference system and its transformation,
 * with fixed defaults.
 */
namespace ElleVo.Maps3DX.Data.Cesium
{
    public class Geodesy
    {
        public int SourceCrsCode { get; set; } = 32065;
        public int TransformationCode { get; set; } = 15851;
    }
}
