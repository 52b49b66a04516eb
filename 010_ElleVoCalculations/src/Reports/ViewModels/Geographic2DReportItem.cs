/*
 * Turns one EditGeographic2DSourceViewModel into fixed display strings for a report. The values
 * are read once in the constructor.
 */
using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;

namespace ElleVo.Calculations.Reports.ViewModels
{
    public class Geographic2DReportItem
    {
        public Geographic2DReportItem(EditGeographic2DSourceViewModel vm)
        {
            Name = vm.Name;
            IsUsed = vm.IsUsed ? "Yes" : "No";
            // Each offset axis is formatted with ToDistanceString. MaxAge is the raw value with "
            // sec" appended, so 5 gives "5 sec".
            Offsets = string.Format("X: {0} Y: {1} Z: {2}", vm.SensorOffset.X.ToDistanceString(), vm.SensorOffset.Y.ToDistanceString(), vm.SensorOffset.Z.ToDistanceString());
            MaxAge = string.Format("{0} sec", vm.MaxAge);
        }

        public string Name { get; set; }

        public string IsUsed { get; set; }

        public string Offsets { get; set; }

        public string MaxAge { get; set; }
    }
}
