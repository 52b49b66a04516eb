/*
 * Holds an editable copy of one report's vehicle name and offset for the configuration list. Id is
 * kept so Save can match the row back to its report.
 */
using ElleVo.Common.ViewModel;
using ElleVo.IO.IxmebexPSONALL.Models;
using System;

namespace ElleVo.IO.IxmebexPSONALL.ViewModels
{
  /// <summary>
  /// PsonAllReportViewModel
  /// </summary>
  public class PsonAllReportViewModel : BindableObject
  {
    private string name;
    private string offset;

    #region ctor
    /// <summary>
    /// ctor
    /// </summary>
    public PsonAllReportViewModel(PsonAllReport report)
    {
      this.Id = report.Id;

      this.name = report.VehicleName;
      this.offset = report.VehicleOffset;
    }
    /// <summary>
    /// ctor
    /// </summary>
    public PsonAllReportViewModel(Guid id)
    {
      this.Id = id;
      // A new row starts with empty strings rather than null.
      this.name = String.Empty;
      this.offset = String.Empty;
    }
    #endregion

    #region MVVM Properties
    public Guid Id { get; private set; }

    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        // No change notification is raised, so the value is only read back when Save runs.
        name = value;
      }
    }

    public string Offset
    {
      get
      {
        return offset;
      }
      set
      {
        offset = value;
      }
    }
    #endregion
  }
}
