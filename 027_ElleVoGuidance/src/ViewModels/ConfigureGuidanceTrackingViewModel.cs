/*
 * Holds tracking display settings for a selected guidance calculation: symbol size, color and
 * detail display, plus history visibility, color, size and length. The constructor copies the
 * values it is given and builds the candidate list from every registered IGuidanceServiceEx. The
 * properties are plain accessors without change notification. HasChanges always reports false, and
 * SaveChanges and RevertChanges do nothing, so edited values live only in this object's
 * properties.
 */
using Caliburn.Micro;
using ElleVo.Common.Charts;
using ElleVo.Framework;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.Views;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ElleVo.Guidance.ViewModels
{
    public class ConfigureGuidanceTrackingViewModel: SaveableScreen
    {
        GuidanceCalculation selectedGuidanceCalculation;
        double size;
        System.Windows.Media.Color color;
        bool showDetails;

        bool showHistory;
        System.Windows.Media.Color historyColor;
        double historySize;
        int historyLength;

        public ConfigureGuidanceTrackingViewModel(GuidanceCalculation guidanceCalc, double size, System.Windows.Media.Color color, bool showHistory, System.Windows.Media.Color historyColor, double historySize, int historyLength,bool showDetails) : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            // The given calculation is stored as is, even when it is not among the filtered
            // GuidanceCalculations.
            SelectedGuidanceCalculation = guidanceCalc;

            this.size = size;
            this.color = color;
            this.showHistory = showHistory;
            this.historyColor = historyColor;
            this.historySize = historySize;
            this.historyLength = historyLength;
            this.showDetails = showDetails;

            this.DisplayName = Guidance.LocalizedResources.Strings.ConfigureGuidanceTracking;

            // Merges the items of every registered service into one list and then keeps only
            // point-to-point and point-to-route calculations. The Where is deferred, but it runs
            // over this fixed list, so calculations added to a service later do not appear.
            var srvs = IoC.GetAll<IGuidanceServiceEx>();
            List<GuidanceCalculation> All = new List<GuidanceCalculation>();
            foreach (var srv in srvs)
            {
                All.AddRange(srv.Items);
            }
            GuidanceCalculations = All.Where(s => s is PointToPointGuidance || s is PointToRouteGuidance);
        }

        public IEnumerable<GuidanceCalculation> GuidanceCalculations { get; set; }
        /// <summary>
        /// The setter raises no property change, so a bound view is not told when code assigns it.
        /// The same holds for every setting below.
        /// </summary>
        public GuidanceCalculation SelectedGuidanceCalculation
        {
            get => selectedGuidanceCalculation;
            set
            {
                selectedGuidanceCalculation = value;
            }
        }
        public double Size 
        {
            get => size;
            set
            {
                size = value;
            }
        }

        public System.Windows.Media.Color Color
        {
            get => color;
            set
            {
                color = value;
            }
        }

        public bool ShowDetails 
        {
            get => showDetails;
            set
            {
                showDetails = value;
            }
        }

        public bool ShowHistory
        {
            get => showHistory;
            set
            {
                showHistory = value;
            }
        }
        public System.Windows.Media.Color HistoryColor
        {
            get => historyColor;
            set
            {
                historyColor = value;
            }
        }
        public double HistorySize
        {
            get => historySize;
            set
            {
                historySize = value;
            }
        }
        public int HistoryLength
        {
            get => historyLength;
            set
            {
                historyLength = value;
            }
        }

        /// <summary>
        /// Size choices come from the shared map symbol configuration, not from values passed to
        /// this dialog.
        /// </summary>
        public IEnumerable<double> AvailableSizes => Maps.SymbolConfig.AvailableSizes;


        public override bool HasChanges()
        {
            return false;
        }

        public override void SaveChanges()
        {
            
        }

        public override void RevertChanges()
        {

        }
    }
}
