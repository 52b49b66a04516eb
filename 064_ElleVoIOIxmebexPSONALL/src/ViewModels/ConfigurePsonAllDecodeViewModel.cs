/*
 * Backs the PSONALL decode settings editor. The constructor copies latency, sentence-time use, the
 * selected UTM zone and one PsonAllReportViewModel per report from the decode strategy, and all
 * edits stay in these copies. Only Save writes them back: scalar settings are assigned when they
 * differ, and the report list is reconciled by Id, so reports are added, updated or removed to
 * match the edited list. The Add and Delete commands keep SelectedItem pointing at a sensible row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using ElleVo.IO.IxmebexPSONALL.Models;
using ElleVo.NavViewCore.Observations;
using System.Linq;
using System.Windows;
using ElleVo.Common.Interfaces;
using ElleVo.IO.IxmebexPSONALL.ViewModels;

namespace ElleVo.IO.IxmebexPSONALL.ViewModels
{
  /// <summary>
  /// ConfigurePsonAllDecodeViewModel
  /// </summary>
  public class ConfigurePsonAllDecodeViewModel : ViewModelBase
  {
    /// <summary>
    /// The strategy being edited; nothing in it changes until Save is called.
    /// </summary>
    private Models.IxmebexPSONALLDecodeStrategy psonAllDecodeStrategy;

    private TimeSpan latency;
    private bool useSentenceTime;
    private IEnumerable<IProjectedCrs> availableUtmZones;
    private IProjectedCrs selectedUtmZone;

    private PsonAllReportViewModel selectedItem;

    #region ctor
    public ConfigurePsonAllDecodeViewModel(Models.IxmebexPSONALLDecodeStrategy psonAllDecodeStrategy)
    {
      this.psonAllDecodeStrategy = psonAllDecodeStrategy;

      latency = psonAllDecodeStrategy.Latency;
      UseSentenceTime = psonAllDecodeStrategy.UseSentenceTime;

      availableUtmZones = Geodesy.Instance.ProjectedSystems;
      if (psonAllDecodeStrategy.ProjectedCrs != null)
      {
        // The zone is matched by CrsCode, not by reference. If no available zone has that code,
        // FirstOrDefault leaves selectedUtmZone null.
        selectedUtmZone = availableUtmZones.Where(i => i.CrsCode == psonAllDecodeStrategy.ProjectedCrs.CrsCode).FirstOrDefault();
      }


      // Each report is wrapped in its own editable view model, so edits to Name or Offset do not
      // touch the report until Save.
      ReportVMs = new ObservableCollection<PsonAllReportViewModel>();
      foreach (Models.PsonAllReport report in psonAllDecodeStrategy.Reports)
      {
        ReportVMs.Add(new PsonAllReportViewModel(report));
      }
    }
    #endregion

    #region Properties

    public bool UseSentenceTime
    {
      get
      {
        return useSentenceTime;
      }

      set
      {
        if (value != useSentenceTime)
        {
          useSentenceTime = value;

          // UseSentenceTimeNot is derived from this value, so both notifications are needed for
          // bindings to the inverse flag to refresh.
          OnPropertyChanged("UseSentenceTime");
          OnPropertyChanged("UseSentenceTimeNot");
        }
      }
    }

    public bool UseSentenceTimeNot
    {
      get
      {
        return !UseSentenceTime;
      }
    }

    public string Latency
    {
      get
      {
        return Common.Time.Extensions.ToAgeSecondsString(latency, 3);
      }
      set
      {
        // Text that cannot be parsed is ignored, and the field keeps its previous value.
        TimeSpan? ts = Common.Time.Extensions.ParseStringToTimeSpan(value);
        if (ts.HasValue)
        {
          if (ts != latency)
          {
            // The comparison above uses the unclamped value, and the stored value is then limited
            // to 0 to 5 seconds; a parsed 7 s is stored as 5 s, and a negative value is stored as
            // zero.
            latency = ts.Value.Clamp(TimeSpan.Zero, TimeSpan.FromSeconds(5));
            OnPropertyChanged("Latency");
          }
        }
      }
    }
    public IEnumerable<IProjectedCrs> AvailableUtmZones
    {
      get
      {
        return availableUtmZones;
      }
    }

    public IProjectedCrs SelectedUtmZone
    {
      get
      {
        return selectedUtmZone;
      }
      set
      {
        // Raises no change notification; the value is only read back by Save.
        selectedUtmZone = value;
      }
    }

    public ObservableCollection<PsonAllReportViewModel> ReportVMs { get; private set; }

    public PsonAllReportViewModel SelectedItem
    {
      get
      {
        return selectedItem;
      }
      set
      {
        if (selectedItem != value)
        {
          selectedItem = value;
          OnPropertyChanged("SelectedItem");
        }
      }
    }

    #endregion

    #region ICommand

    private RelayCommand addItemCommand;

    public System.Windows.Input.ICommand AddItemCommand
    {
      get
      {
        if (addItemCommand == null)
          addItemCommand = new RelayCommand(param => AddItem(),
                                               param => CanAddItem);
        return addItemCommand;
      }
    }

    #region Actions
    protected void AddItem()
    {
      // A new row gets a fresh Guid and an empty offset. No report has that Id, so Save sees it as
      // new and calls AddReport.
      var item = new PsonAllReportViewModel(Guid.NewGuid())
      {
        Name = "Vehicle"
      };

      ReportVMs.Add(item);
      SelectedItem = item;
    }

    protected bool CanAddItem
    {
      get
      {
        return true;
      }
    }
    #endregion

    private RelayCommand deleteItemCommand;

    public System.Windows.Input.ICommand DeleteItemCommand
    {
      get
      {
        if (deleteItemCommand == null)
          deleteItemCommand = new RelayCommand(param => DeleteItem(),
                                               param => CanDeleteItem);
        return deleteItemCommand;
      }
    }

    #region Actions
    protected void DeleteItem()
    {
      // The position is taken before removal so the row that moves into that slot can be selected
      // next. With no selection, IndexOf gives -1.
      int index = ReportVMs.IndexOf(selectedItem);

      if (selectedItem != null)
      {
        ReportVMs.Remove(selectedItem);
      }

      // Keeps the old position within the shrunk list: deleting index 2 of 3 rows leaves 2 rows,
      // so index 2 clamps to 1 and the new last row is selected.
      index = index.Clamp(0, ReportVMs.Count - 1);
      if (index >= 0)
      {
        SelectedItem = ReportVMs[index];
      }
    }

    protected bool CanDeleteItem
    {
      get
      {
        return (selectedItem != null);
      }
    }
    #endregion
    #endregion

    public void Save()
    {
      // Update the Latency
      if (psonAllDecodeStrategy.Latency != latency)
      {
        psonAllDecodeStrategy.Latency = latency;
      }
      if (psonAllDecodeStrategy.UseSentenceTime != UseSentenceTime)
      {
        psonAllDecodeStrategy.UseSentenceTime = UseSentenceTime;
      }

      // The zone is replaced when the strategy has none or when the codes differ. When the
      // strategy already has a zone, selectedUtmZone must be non-null, since its CrsCode is read
      // here.
      if (psonAllDecodeStrategy.ProjectedCrs == null || psonAllDecodeStrategy.ProjectedCrs.CrsCode != selectedUtmZone.CrsCode)
      {
        psonAllDecodeStrategy.ProjectedCrs = selectedUtmZone;
      }

      // Rows and reports are paired only by Id, so renaming a vehicle or changing its offset
      // updates the existing report instead of replacing it.
      Func<PsonAllReportViewModel, Models.PsonAllReport, bool> matchFunc = (reportVm, report) => report.Id == reportVm.Id;
      // The join is materialized with ToList before the loop, so the loop does not add or remove
      // reports while the join is still reading them.
      foreach (var joinItem in ReportVMs.FullOuterJoin(psonAllDecodeStrategy.Reports, matchFunc).ToList())
      {
        // A report with no matching row was deleted in the editor, a row with no matching report
        // was added, and a pair that matches takes the row's name and offset.
        if (joinItem.Item1 == null)
        {
          // This one doesn't exist in VM
          psonAllDecodeStrategy.RemoveReport(joinItem.Item2);
        }
        else if (joinItem.Item2 == null)
        {
          // This one doesn't exist in our list
          psonAllDecodeStrategy.AddReport(joinItem.Item1.Id, joinItem.Item1.Name, joinItem.Item1.Offset);
        }
        else
        {
          psonAllDecodeStrategy.UpdateReport(joinItem.Item2, joinItem.Item1.Name, joinItem.Item1.Offset);
        }
      }
    }

  }
}
