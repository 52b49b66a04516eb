/*
 * Carries what reading projected input needs: the source CRS, the easting and northing column
 * positions, the length unit of the values and the parsing culture. CrsId reads through SourceCrs.
 */
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal class Projected2DFileConversionSource : IFileConversionSource
    {
        public int CrsId
        {
            get
            {
                return SourceCrs.CrsCode;
            }
        }

        public IProjectedCrs SourceCrs { get; set; }
        public int EastingColumnIndex { get; set; }
        public int NorthingColumnIndex { get; set; }
        public Unit Unit { get; set; }
        public CultureInfo Culture { get; set; }
    }
}
