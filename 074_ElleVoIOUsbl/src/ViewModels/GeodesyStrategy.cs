/*
 * Captures a decode strategy's projected CRS at construction; reassigning the property afterwards
 * leaves the strategy unchanged.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using ElleVo.IO.Usbl.Models;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class GeodesyStrategy
    {
        public GeodesyStrategy(UsblDecodeStrategy strategy)
        {
            ProjectedCrs = strategy.ProjectedCrs;
        }

        public IProjectedCrs ProjectedCrs { get; set; }
    }
}
