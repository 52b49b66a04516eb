/*
 * Presents a GeodeticDatum with an optional area sub-view-model and three flags that decide
 * whether area, ellipsoid and prime meridian details are shown. Revert, called from the
 * constructor, rebuilds the area view-model from the datum's epsg_area. Each flag has a command
 * that is created on first read and cached. Executing a command flips its flag, and the flag's
 * setter raises the notification the view binds to.
 */
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels;

public class GeodeticDatumViewModel : ViewModelBase
{
    public GeodeticDatumViewModel(GeodeticDatum datum)
    {
        Datum = datum;
        // This must run after Datum is assigned, because Revert reads Datum.epsg_area.
        Revert();
    }

    public GeodeticDatum Datum { get; private set; }

    #region View params

    public bool IsAreaDisplayed
    {
        get => isAreaDisplayed;
        set
        {
            isAreaDisplayed = value;
            OnPropertyChanged("IsAreaDisplayed");
        }
    }
    private bool isAreaDisplayed;

    /// <summary>
    /// AreaVM stays null when the datum has no epsg_area, and setting it raises no change
    /// notification.
    /// </summary>
    public AreaViewModel AreaVM { get; set; }

    public bool IsEllipsoidDisplayed
    {   
        get => isEllipsoidDisplayed;
        set
        {
            isEllipsoidDisplayed = value;
            OnPropertyChanged("IsEllipsoidDisplayed");
        }
    }
    private bool isEllipsoidDisplayed;

    public bool IsPrimeMeridianDisplayed
    {
        get => isPrimeMeridianDisplayed;
        set
        {
            isPrimeMeridianDisplayed = value;
            OnPropertyChanged("IsPrimeMeridianDisplayed");
        }
    }
    private bool isPrimeMeridianDisplayed;

    #endregion View params

    #region Methods

    public void Revert()
    {      
        // When epsg_area is null, the existing AreaVM is kept rather than cleared.
        if (Datum.epsg_area != null)
        {
            AreaVM = new AreaViewModel(Datum.epsg_area);
        }
    }

    public ICommand ShowAreaCommand
    {
        get
        {
            // The command is created once and reused, so every read returns the same instance;
            // unlike DatumViewModel, CanExecute is always true here.
            if (showAreaCommand == null)
            {
                showAreaCommand = new RelayCommand(
                    param => { ShowArea(); },
                    param => true);
            }
            return showAreaCommand;
        }
    }
    private RelayCommand showAreaCommand;
    private void ShowArea() => IsAreaDisplayed = !IsAreaDisplayed;

    public ICommand ShowEllipsoidCommand
    {
        get
        {
            if (showEllipsoidCommand == null)
            {
                showEllipsoidCommand = new RelayCommand(
                    param => { ShowEllipsoid(); },
                    param => true);
            }
            return showEllipsoidCommand;
        }
    }
    private RelayCommand showEllipsoidCommand;
    private void ShowEllipsoid() => IsEllipsoidDisplayed = !IsEllipsoidDisplayed;

    public ICommand ShowPrimeMeridianCommand
    {
        get
        {
            if (showPrimeMeridianCommand == null)
            {
                showPrimeMeridianCommand = new RelayCommand(
                    param => { PrimeMeridian(); },
                    param => true);
            }
            return showPrimeMeridianCommand;
        }
    }
    private RelayCommand showPrimeMeridianCommand;
    private void PrimeMeridian() => IsPrimeMeridianDisplayed = !IsPrimeMeridianDisplayed;

    #endregion
}
