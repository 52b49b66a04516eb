/*
 * Represents one node of a data-source tree used to choose sources and fetch their time periods.
 * Each node is enabled when no whitelist of ids is given or its id is in the whitelist, and it
 * takes a colour from its observation type. For time periods it asks the shared model about its
 * own item. CreateChild builds children of the same type that share the model and whitelist and
 * take their checked state from the model's selected ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;

namespace ElleVo.DataArchive.ViewModels
{
    public class TimePeriodDataSourceTreeViewModel : ArchiveDataSourceTreeViewModel
    {
        private readonly IDataSourceSelectorModel _model;
        private readonly IEnumerable<Guid> _selectableDataSourceIds;

        public TimePeriodDataSourceTreeViewModel(HierarchyBuilder<DataSource>.Item dataSource,
            IDataSourceSelectorModel model,
            IEnumerable<Guid> selectableDataSourceIds = null)
            : base(dataSource)
        {
            // Rejected up front because the model is passed to every child and used by
            // GetTimePeriodsAsync.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            _model = model;
            _selectableDataSourceIds = selectableDataSourceIds;
            // A null whitelist enables every node; with a whitelist of {A}, node A is enabled and
            // node B is not.
            IsEnabled = selectableDataSourceIds == null || _selectableDataSourceIds.Contains(DataSource.DataSourceId);
            Color = GetColor(dataSource.Value);
        }

        public async Task<List<TimePeriod>> GetTimePeriodsAsync(TimeSpan minimumInterval, CancellationToken cancellationToken)
        {
            return await _model.GetTimePeriodsAsync(Item, minimumInterval, cancellationToken);
        }

        public System.Windows.Media.Color Color { get; private set; }

        protected override ArchiveDataSourceTreeViewModel CreateChild(HierarchyBuilder<DataSource>.Item childDataSourceItem)
        {
            var childItem = childDataSourceItem.Value;
            // A null selection checks every child, while an empty selection checks none; IsEnabled
            // repeats the constructor's whitelist test.
            var childItemViewModel = new TimePeriodDataSourceTreeViewModel(childDataSourceItem, _model, _selectableDataSourceIds)
            {
                IsEnabled = _selectableDataSourceIds == null || _selectableDataSourceIds.Contains(childItem.DataSourceId),
                IsChecked = _model.SelectedDataSourceIds == null || (_model.SelectedDataSourceIds.Contains(childItem.DataSourceId))
            };

            // Runs after the object initializer, so Initialize sees the final IsEnabled and
            // IsChecked values.
            childItemViewModel.Initialize();
            return childItemViewModel;
        }

        private static System.Windows.Media.Color GetColor(DataSource dataSource)
        {
            // A source with no observation type is cyan, and a type outside the cases below falls
            // through to yellow.
            if (dataSource.ObservationTypeId is null)
            {
                return System.Windows.Media.Colors.Cyan;
            }

            switch ((DbObservationType?)dataSource.ObservationTypeId)
            {
                case DbObservationType.Geographic2DObs:
                    return System.Windows.Media.Colors.BlueViolet;
                case DbObservationType.HeadingObs:
                    return System.Windows.Media.Colors.LightGreen;
                case DbObservationType.PitchRollObs:
                    return System.Windows.Media.Colors.Coral;
                case DbObservationType.ElevationObs:
                    return System.Windows.Media.Colors.Magenta;
                case DbObservationType.VelocityHorizontalObs:
                    return System.Windows.Media.Colors.PaleVioletRed;
                case DbObservationType.VelocityVerticalObs:
                    return System.Windows.Media.Colors.Tomato;
            }

            return System.Windows.Media.Colors.Yellow;
        }
    }
}
