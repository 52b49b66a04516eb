/*
 * Drives the PSONALL configuration dialog for one device. Assigning the device builds a
 * ConfigurePsonAllDecodeViewModel over its decode strategy, and the OK command saves that child
 * before setting DialogResult to true.
 */
using System;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using ElleVo.IO.IxmebexPSONALL.ViewModels;

namespace ElleVo.IO.IxmebexPSONALL.ViewModels
{
  /// <summary>
  /// ConfigurePsonAllViewModel
  /// </summary>
  public class ConfigurePsonAllViewModel : ViewModelBase
  {
    private IxmebexPSONALL psonAll;

    private RelayCommand okCommand;

    #region ctor
    public ConfigurePsonAllViewModel(IxmebexPSONALL ixmebexPSONALL)
    {
      if (ixmebexPSONALL == null)
      {
        // A null device is rejected here because the property setter reads its decode strategy.
        throw new ArgumentNullException();
      }

      IxmebexPSONALL = ixmebexPSONALL;
    }
    #endregion

    // Child view models
    public IxmebexPSONALL IxmebexPSONALL
    {
      get
      {
        return psonAll;
      }
      set
      {
        if (psonAll != value)
        {
          psonAll = value;
          // The child is rebuilt only when a different device is assigned, so assigning the same
          // device again keeps any unsaved edits.
          PsonAllDecodeStrategyVM = new ConfigurePsonAllDecodeViewModel(psonAll.IxmebexPSONALLDecodeStrategy);
        }
      }
    }

    #region MVVM Properties

    public ConfigurePsonAllDecodeViewModel PsonAllDecodeStrategyVM { get; private set; }


    #endregion

    #region ICommand
    public System.Windows.Input.ICommand OkCommand
    {
      get
      {
        if (okCommand == null)
          okCommand = new RelayCommand(param => OnOk(),
                                               param => true);
        return okCommand;
      }
    }

    #endregion
    #region Actions
    private void OnOk()
    {
      // The strategy is written first, so by the time the dialog result is true the settings are
      // already in place.
      PsonAllDecodeStrategyVM.Save();
      DialogResult = true;
    }
    #endregion

  }
}
