/*
 * Backs an Ok/Cancel dialog that edits the saved data queries through a working list of per-query
 * view models, kept apart from the list the query service holds. Remove changes only the working
 * list, and the service changes only when SaveChanges runs. SaveChanges saves each edited entry
 * and then brings the service in line with the working list by set difference. RevertChanges
 * undoes entry edits and brings the working list back in line with the service.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.ViewModel;
using ElleVo.DataArchive.Controls.DataSourceSelector;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.DataArchive.Query.ViewModels
{
  internal class DataQueryListConfigViewModel : SaveableScreen, IAddRemove
  {
    private readonly IDataQueryService dataQueryService;
    /// <summary>
    /// Passed to every entry view model that this screen creates.
    /// </summary>
    private DataSourceSelectorViewModel dataSourceSelector;
    private DataQueryConfigurationViewModel selectedItem;

    public DataQueryListConfigViewModel(IDataQueryService dataQueryService,
                                        DataSourceSelectorViewModel dataSourceSelectorVM)
      : base(DialogButtons.Ok | DialogButtons.Cancel)
    {
      this.DisplayName = "Configure Data Queries";
      this.dataQueryService = dataQueryService;
      DataQueries = new AddRangeObservableCollection<DataQueryConfigurationViewModel>();
      dataSourceSelector = dataSourceSelectorVM;

      AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(
                                    AddRemoveButtons.AddEnabled | AddRemoveButtons.RemoveEnabled,
                                    this);

      // Runs while DataQueries is still empty, so it fills the list with the saved queries.
      RevertChanges();
    }

    public AddRangeObservableCollection<DataQueryConfigurationViewModel> DataQueries { get; set; }

    public DataQueryConfigurationViewModel SelectedItem
    {
      get => selectedItem;
      set
      {
        selectedItem = value;
        NotifyOfPropertyChange(nameof(SelectedItem));
      }
    }

    /// <summary>
    /// Enables the Remove button only while an entry is selected.
    /// </summary>
    public bool CanRemove() => SelectedItem != null;

    public void Remove() => DataQueries.Remove(SelectedItem);

    public bool CanAdd() => true;

    public void Add()
    {
      //   left here for compatibility with IAddRemove
    }

    public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

    public override bool HasChanges()
    {
      // A differing count shows that entries were added or removed, without visiting each one.
      if (DataQueries.Count != dataQueryService.DataQueries.Count)
        return true;

      foreach (var xport in DataQueries)
      {
        if (xport.HasChanges())
          return true;
      }

      return false;
    }

    public override void SaveChanges()
    {
      // existing exports might have changed
      var currentExports = new List<DataQuery>();

      foreach (var xport in DataQueries)
      {
        if (xport.HasChanges())
          xport.SaveChanges();

        currentExports.Add(xport.DataQuery);
      }

      // Saved queries missing from the working list, such as ones taken out through Remove, are
      // dropped from the service.
      var toRemove = dataQueryService.DataQueries.Except(currentExports).ToArray();

      if (toRemove.Any())
      {
        foreach (var item in toRemove)
          dataQueryService.Remove(item);
      }

      // Queries in the working list that the service does not hold yet are added to it.
      var toAdd = currentExports.Except(dataQueryService.DataQueries).ToArray();

      if (toAdd.Any())
      {
        foreach (var item in toAdd)
          dataQueryService.Add(item);
      }
    }

    /// <summary>
    /// After undoing edits, any query the service does not hold is taken as never saved and removed
    /// from the dialog list, and any saved query missing from it is listed again.
    /// </summary>
    public override void RevertChanges()
    {
      var currentExports = new List<DataQuery>();

      foreach (var xport in DataQueries)
      {
        if (xport.HasChanges())
          xport.RevertChanges();

        currentExports.Add(xport.DataQuery);
      }

      var toAdd = currentExports.Except(dataQueryService.DataQueries).ToArray();

      if (toAdd.Any())
      {
        foreach (var item in toAdd)
        {
          // Finds the entry view model that wraps the unsaved query so it can be taken out of the
          // list.
          var deleted = this.DataQueries.FirstOrDefault(xvm => xvm.DataQuery == item);

          if (deleted != null)
            this.DataQueries.Remove(deleted);
        }
      }

      // Wraps each saved query not in the list in a new entry view model that shares the dialog's
      // data source selector.
      foreach (var item in dataQueryService.DataQueries.Except(currentExports).ToArray())
        this.DataQueries.Add(new DataQueryConfigurationViewModel(item, dataSourceSelector));
    }
  }
}
