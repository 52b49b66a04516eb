/*
 * Wraps a Datum for display, exposing an area sub-view-model and three show/hide flags for area,
 * ellipsoid and prime meridian details. Each flag is flipped by its command, and its setter raises
 * the change notification that bound views react to. The ellipsoid and prime meridian commands are
 * enabled only when the datum carries the matching code.
 */
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels;

public class DatumViewModel : ViewModelBase
{
    public DatumViewModel(Datum datum)
    {
        this.datum = datum;
        // AreaVM is built once here from the datum's area and is not reassigned in this class, so
        // it raises no change notification.
        AreaVM = new AreaViewModel(datum.Area);
    }

    public Datum Datum => datum;
    private Datum datum;

    #region View params

    #region Area

    public AreaViewModel AreaVM { get; private set; }

    public bool IsAreaDisplayed
    {
        get { return isAreaDisplayed; }
        set
        {
            // There is no equality check, so assigning the same value still raises a notification.
            isAreaDisplayed = value;
            OnPropertyChanged("IsAreaDisplayed");
        }
    }
    private bool isAreaDisplayed;


    public ICommand ShowAreaCommand
    {
        get
        {
            // A new RelayCommand is built on every read of this property, so two reads give
            // different instances; it can always execute.
            return new RelayCommand(
                param => { IsAreaDisplayed = !IsAreaDisplayed; },
                param => true);
        }
    }

    #endregion Area

    #region Ellipsoid

    /// <summary>
    /// True when the datum has an ellipsoid code; it is also the CanExecute of
    /// ShowEllipsoidCommand.
    /// </summary>
    public bool HasEllipsoid => datum.ellipsoid_code.HasValue;
    
    public bool IsEllipsoidDisplayed
    {
        get { return isEllipsoidDisplayed; }
        set
        {
            isEllipsoidDisplayed = value;
            OnPropertyChanged("IsEllipsoidDisplayed");
        }
    }
    private bool isEllipsoidDisplayed;
    
    public ICommand ShowEllipsoidCommand
    {
        get
        {
            return new RelayCommand(
                param =>
                {
                    IsEllipsoidDisplayed = !IsEllipsoidDisplayed;
                },
                param => HasEllipsoid);
        }
    }

    #endregion Ellipsoid

    #region Prime Meridian

    public bool HasPrimeMeridian => datum.prime_meridian_code.HasValue;

    public bool IsPrimeMeridianDisplayed
    {
        get { return isPrimeMeridianDisplayed; }
        set
        {
            isPrimeMeridianDisplayed = value;
            OnPropertyChanged("IsPrimeMeridianDisplayed");
        }
    }
    private bool isPrimeMeridianDisplayed;

    public ICommand ShowPrimeMeridianCommand
    {
        get
        {
            return new RelayCommand(
                param =>
                {
                    IsPrimeMeridianDisplayed = !IsPrimeMeridianDisplayed;
                },
                param => HasPrimeMeridian);
        }
    }

    #endregion Prime Meridian

    #endregion View params
}
