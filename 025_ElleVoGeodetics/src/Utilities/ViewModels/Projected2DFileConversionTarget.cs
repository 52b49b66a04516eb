/*
 * Describes projected output: the target CRS, the length unit values are converted to, the
 * culture, one Format string shared by both axes, and the easting and northing column positions.
 */
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal class Projected2DFileConversionTarget : IFileConversionTarget
    {
        public int CrsId
        {
            get
            {
                return TargetCrs.CrsCode;
            }
        }

        public IProjectedCrs TargetCrs { get; set; }
        public Unit Unit { get; set; }
        public CultureInfo Culture { get; set; }
        public string Format { get; set; }
        public int EastingColumnIndex { get; set; }
        public int NorthingColumnIndex { get; set; }
        public bool UpdateHeader { get; set; }
    }
}
