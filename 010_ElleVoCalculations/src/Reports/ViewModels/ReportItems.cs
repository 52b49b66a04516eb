/*
 * Turns collections of elevation, heading and pitch/roll source view models into report rows of
 * preformatted strings. Each ReportData constructor walks its source collection in order and
 * builds one item per view model, so the rows follow the input order. An empty collection gives an
 * empty, non-null list. Each item constructor reads its view model once: IsUsed becomes "Yes" or
 * "No", MaxAge gets a " sec" suffix, distances go through ToDistanceString and angles through
 * ToDisplayAngleString.
 */
using ElleVo.Calculations.ViewModels;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using System.Collections.ObjectModel;

namespace ElleVo.Calculations.Reports.ViewModels
{
    public class ElevationReportData
    {
        public ElevationReportData(Collection<EditElevationSourceViewModel> sources)
        {
            ElevationReportItems = new Collection<ElevationReportItem>();
            // sources must not be null, because foreach over a null collection throws. The list is
            // created before the loop, so even zero sources leave a usable empty collection.
            foreach(EditElevationSourceViewModel viewModel in sources)
            {
                ElevationReportItems.Add(new ElevationReportItem(viewModel));
            }
        }

        public Collection<ElevationReportItem> ElevationReportItems { get; set; }
    }

    public class ElevationReportItem
    {
        public ElevationReportItem(EditElevationSourceViewModel vm)
        {
            IsUsed = vm.IsUsed ? "Yes" : "No";
            Name = vm.Name;
            // Produces text such as "X: a Y: b Z: c", where each part is the ToDistanceString of
            // that offset axis.
            Offsets = string.Format("X: {0} Y: {1} Z: {2}", vm.SensorOffset.X.ToDistanceString(), vm.SensorOffset.Y.ToDistanceString(), vm.SensorOffset.Z.ToDistanceString());
            MaxAge = string.Format("{0} sec", vm.MaxAge);
            // The elevation CMinusO is formatted as a distance, while heading and pitch/roll
            // CMinusO values are formatted as angles.
            CMinusO = vm.CMinusO.ToDistanceString();
        }

        public string Name { get; set; }

        public string IsUsed { get; set; }

        public string CMinusO { get; set; }

        public string Offsets { get; set; }

        public string MaxAge { get; set; }
    }

    public class HeadingReportData
    {
        public HeadingReportData(Collection<EditHeadingSourceViewModel> sources)
        {
            HeadingReportItems = new Collection<HeadingReportItem>();
            // The loop is the same as in ElevationReportData: one HeadingReportItem per source, in
            // input order.
            foreach(EditHeadingSourceViewModel viewModel in sources)
            {
                 HeadingReportItems.Add(new HeadingReportItem(viewModel));
            }
        }

        public Collection<HeadingReportItem> HeadingReportItems { get; set; }
    }

    public class HeadingReportItem
    {
        /// <summary>
        /// Heading rows carry no Offsets column, so SensorOffset is not read here.
        /// </summary>
        public HeadingReportItem(EditHeadingSourceViewModel vm)
        {
            IsUsed = vm.IsUsed ? "Yes" : "No";
            Name = vm.Name;
            MaxAge = string.Format("{0} sec", vm.MaxAge);
            CMinusO = vm.CMinusO.ToDisplayAngleString();
        }

        public string Name { get; set; }

        public string IsUsed { get; set; }

        public string CMinusO { get; set; }

        public string MaxAge { get; set; }
    }

    public class PitchRollReportData
    {
        public PitchRollReportData(Collection<EditPitchRollSourceViewModel> sources)
        {
            PitchRollReportItems = new Collection<PitchRollReportItem>();
            // The loop is the same as in the other report data classes: one row per source, kept
            // in input order.
            foreach(EditPitchRollSourceViewModel viewModel in sources)
            {
                PitchRollReportItems.Add(new PitchRollReportItem(viewModel));
            }
        }

        public Collection<PitchRollReportItem> PitchRollReportItems { get; set; }
    }

    public class PitchRollReportItem
    {
        public PitchRollReportItem(EditPitchRollSourceViewModel vm)
        {
            IsUsed = vm.IsUsed ? "Yes" : "No";
            Name = vm.Name;
            MaxAge = string.Format("{0} sec", vm.MaxAge);
            // Pitch comes from CMinusO and roll from CMinusO1, and both are formatted as angles.
            PitchCMinusO = vm.CMinusO.ToDisplayAngleString();
            RollCMinusO = vm.CMinusO1.ToDisplayAngleString();
        }

        public string Name { get; set; }

        public string IsUsed { get; set; }

        public string PitchCMinusO { get; set; }

        public string RollCMinusO { get; set; }

        public string MaxAge { get; set; }
    }
}
