/*
 * Model contract for choosing data sources over time. It holds a display window and a selected
 * window, returns session periods, saves and exposes the chosen source ids, and fetches one source
 * item's time periods asynchronously, with cancellation and a minimum interval.
 */
using System;
using System.Collections.Generic;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
  public interface IDataSourceSelectorModel
  {
    DateTime DisplayStart { get; set; }
    DateTime DisplayEnd { get; set; }
    DateTime SelectedStart { get; set; }
    DateTime SelectedEnd { get; set; }

    List<TimePeriod> GetSessions();

    void Save(IEnumerable<Guid> selectedDataSourceIds);
    List<Guid> SelectedDataSourceIds { get; }

    System.Threading.Tasks.Task<List<TimePeriod>> GetTimePeriodsAsync(
      HierarchyBuilder<DataSource>.Item dataSourceItem,
      TimeSpan minimumInterval,
      System.Threading.CancellationToken cancellationToken);
  }
}
