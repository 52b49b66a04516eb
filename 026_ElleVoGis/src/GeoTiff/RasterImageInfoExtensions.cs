/*
 * Copies every field except WorldEnvelope into a map image config; callers use ?. so that a null
 * info yields null instead of reaching this call.
 */
using ElleVo.Maps;

namespace ElleVo.Gis.GeoTiff
{
    internal static class RasterImageInfoExtensions
    {
        public static MapImageSourceConfig ToMapImageSourceConfig(this RasterImageInfo item)
        {
            return new MapImageSourceConfig
            {
                ImageSource = item.ImageSource,
                ImageSize = item.ImageSize,
                ImageOrigin = item.ImageOrigin,
                TransformationMatrix = item.TransformationMatrix
            };
        }
    }
}
