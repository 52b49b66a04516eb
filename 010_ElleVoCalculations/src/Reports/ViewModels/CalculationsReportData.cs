/*
 * Builds the rows of the calculations report. CalculationsReportData keeps only interpolated
 * rigid-body and horizontal Kalman filter adapter calculations. For each one,
 * CalculationReportData asks the calculation for its configuration view model, then copies the
 * name and the four provider source lists into report objects for each category.
 * Geographic2DReportData wraps each geographic source in a Geographic2DReportItem. ReportTitle and
 * CreatedDateTime are not set here; the caller fills them in.
 */
using ElleVo.Calculations.Models;
using ElleVo.Calculations.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.Calculations.Reports.ViewModels
{
    public class CalculationsReportData
    {
        public CalculationsReportData(IList<ICalculation> calculations)
        {

            this.CalculationReportDataList = new Collection<CalculationReportData>();

            // Any other calculation type is skipped. For example, three calculations with one
            // unsupported type yield two entries, and an empty list yields an empty collection.
            foreach (ICalculation calc in calculations)
            {
                if (calc is InterpolatedRigidBodyCalc || calc is HorizontalKalmanFilterCalculationAdapter)
                {
                    var calculationReportData = new CalculationReportData(calc);

                    if (calculationReportData != null)
                    {
                        this.CalculationReportDataList.Add(calculationReportData);
                    }
                }
            }
        }

        public string ReportTitle { get; set; }
        public string CreatedDateTime { get; set; }
        public Collection<CalculationReportData> CalculationReportDataList { get; set; }
    }


    public class CalculationReportData
    {

        public CalculationReportData(ICalculation calculation)
        {
            // A fresh configuration view model is created only so that the calculation's current
            // settings can be read from it.
            var vm = calculation.ViewModelFactory.CreateConfigurationViewModel(Framework.DialogButtons.Ok);

            // Both branches copy the same members from two different view model types. If the view
            // model is of neither type, Name and all four report data properties stay null.
            if (vm is EditInterpolatedBodyStateCalcViewModel)
            {
                var ebsvm = vm as EditInterpolatedBodyStateCalcViewModel;

                this.Name = ebsvm.Name;

                this.Geographic2DReportData = new Geographic2DReportData(ebsvm.EditGeographic2DProviderViewModel.ObservationSources);
                this.ElevationReportData = new ElevationReportData(ebsvm.EditElevationProviderViewModel.ObservationSources);
                this.HeadingReportData = new HeadingReportData(ebsvm.EditHeadingProviderViewModel.ObservationSources);
                this.PitchRollReportData = new PitchRollReportData(ebsvm.EditPitchRollProviderViewModel.ObservationSources);
            }
            else if (vm is EditKalmanFilterCalculationAdapterViewModel)
            {
                var ebsvm = vm as EditKalmanFilterCalculationAdapterViewModel;

                this.Name = ebsvm.Name;

                this.Geographic2DReportData = new Geographic2DReportData(ebsvm.EditGeographic2DProviderViewModel.ObservationSources);
                this.ElevationReportData = new ElevationReportData(ebsvm.EditElevationProviderViewModel.ObservationSources);
                this.HeadingReportData = new HeadingReportData(ebsvm.EditHeadingProviderViewModel.ObservationSources);
                this.PitchRollReportData = new PitchRollReportData(ebsvm.EditPitchRollProviderViewModel.ObservationSources);
            }
        }

        public string Name { get; set; }

        public Geographic2DReportData Geographic2DReportData { get; set; }
        public ElevationReportData ElevationReportData { get; set; }
        public HeadingReportData HeadingReportData { get; set; }
        public PitchRollReportData PitchRollReportData { get; set; }

    }


    public class Geographic2DReportData
    {
        public Geographic2DReportData(Collection<EditGeographic2DSourceViewModel> sources)
        {
            this.Geographic2DReportItems = new Collection<Geographic2DReportItem>();

            // Adds one item per source, in the order the source collection enumerates them. An
            // empty collection gives an empty item list.
            foreach (var s in sources)
            {
                this.Geographic2DReportItems.Add(new Geographic2DReportItem(s));
            }
        }

        public Collection<Geographic2DReportItem> Geographic2DReportItems { get; set; }
    }

}
