/*
 * Describes geographic output: the target CRS, the culture, a separate format string for latitude
 * and for longitude, and their column positions. CrsId reads through TargetCrs, which must be set
 * first.
 */
using System.Globalization;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal class Geographic2DFileConversionTarget : IFileConversionTarget
    {
        public int CrsId
        {
            get
            {
                return TargetCrs.CrsCode;
            }
        }

        public IGeographic2DCrs TargetCrs { get; set; }
        public CultureInfo Culture { get; set; }
        public string LatitudeFormat { get; set; }
        public string LongitudeFormat { get; set; }
        public int LongitudeColumnIndex { get; set; }
        public int LatitudeColumnIndex { get; set; }
        public bool UpdateHeader { get; set; }
    }
}
