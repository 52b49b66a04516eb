/*
 * Wraps one HorizontalCrsTestPoint for editing, with its CRS chosen from a list shared by the
 * caller. The constructor selects the CRS whose code matches the point's coordinate, or else the
 * first one available. Changing the CRS keeps the coordinate consistent with it: when the
 * coordinate's kind, geographic or projected, matches the new CRS, only its CrsCode is rewritten
 * in place. Otherwise the coordinate is replaced by a zero coordinate built by the new CRS.
 * Assigning Coordinate writes through to the test point and refreshes the formatted position text
 * and which of the two coordinate displays is visible.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Models;
using System.Linq;
using System.Windows;

namespace ElleVo.Geodetics.ViewModels
{
    internal class HorizontalCrsTestPointViewModel : BindableObject
    {
        #region Private Members

        private HorizontalCrsViewModel selectedHorizontalCrs;
        private string positionString;
        private Visibility projected2DVisibility;
        private Visibility geographic2DVisibility;

        #endregion Private Members

        #region Constructors

        public HorizontalCrsTestPointViewModel(HorizontalCrsTestPoint testPoint,
                                               IObservableCollection<HorizontalCrsViewModel> availableHorizontalCrs)
        {
            // Every property reads through TestPoint, so a null point is rejected at once.
            TestPoint = testPoint ?? throw new System.ArgumentNullException();
            // Assigning the point's coordinate back to itself runs the setter, which initialises
            // PositionString and both visibilities.
            Coordinate = TestPoint.Coordinate;

            AvailableHorizontalCrs = availableHorizontalCrs;
            // A null coordinate gives a null code, so the fallback picks the first CRS; an empty
            // list leaves the selection null.
            SelectedHorizontalCrs = AvailableHorizontalCrs.FirstOrDefault(i => i.Code == testPoint.Coordinate?.CrsCode);
            if (SelectedHorizontalCrs == null)
            {
                // Just Select something...
                SelectedHorizontalCrs = AvailableHorizontalCrs.FirstOrDefault();
            }
        }

        #endregion Constructors

        #region Bound Properties

        public HorizontalCrsTestPoint TestPoint { get; }
        public IObservableCollection<HorizontalCrsViewModel> AvailableHorizontalCrs { get; }
        public HorizontalCrsViewModel SelectedHorizontalCrs
        {
            get => selectedHorizontalCrs;
            set
            {
                // The equality guard keeps a rebinding to the same CRS from doing anything.
                if (selectedHorizontalCrs == value)
                {
                    return;
                }

                selectedHorizontalCrs = value;
                NotifyOfPropertyChange(nameof(SelectedHorizontalCrs));

                // Make sure the CrsCode is always appropriate
                if (selectedHorizontalCrs == null || Coordinate?.CrsCode == selectedHorizontalCrs.Code)
                {
                    return;
                }

                // Make sure the coordinate is the correct type
                switch (Coordinate)
                {
                    case Geographic2D _:
                        if (selectedHorizontalCrs.HorizontalCrs is Geographic2DCrs)
                        {
                            // Only CrsCode is changed, in place, without running the Coordinate
                            // setter, so PositionString is not rebuilt.
                            Coordinate.CrsCode = selectedHorizontalCrs.Code;
                        }
                        else
                        {
                            // Unable to convert
                            Coordinate = SelectedHorizontalCrs.HorizontalCrs.ToCoordinate(0, 0, 0);
                        }
                        break;

                    // Example: a projected coordinate with a geographic CRS selected is replaced
                    // by ToCoordinate(0, 0, 0), so its previous values are lost.
                    case Projected2D _:
                        if (selectedHorizontalCrs.HorizontalCrs is ProjectedCrs)
                        {
                            Coordinate.CrsCode = selectedHorizontalCrs.Code;
                        }
                        else
                        {
                            // Unable to convert
                            Coordinate = SelectedHorizontalCrs.HorizontalCrs.ToCoordinate(0, 0, 0);
                        }
                        break;

                    // A null coordinate, or one of another kind, is left unchanged.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes straight to the test point and raises no change notification.
        /// </summary>
        public string Name
        {
            get => TestPoint.Name;
            set => TestPoint.Name = value;
        }

        /// <summary>
        /// A coordinate that is neither Projected2D nor Geographic2D, or is null, leaves
        /// PositionString and both visibilities as they were. Projected values are joined with ", "
        /// and geographic values with a space.
        /// </summary>
        public Coordinate Coordinate
        {
            get => TestPoint.Coordinate;
            set
            {
                TestPoint.Coordinate = value;
                switch (TestPoint.Coordinate)
                {
                    case Projected2D projected2D:
                        PositionString = projected2D.ToFormattedString(", ");
                        Projected2DVisibility = Visibility.Visible;
                        Geographic2DVisibility = Visibility.Collapsed;
                        break;
                    case Geographic2D geographic2D:
                        PositionString = geographic2D.ToFormattedString(" ");
                        Geographic2DVisibility = Visibility.Visible;
                        Projected2DVisibility = Visibility.Collapsed;
                        break;
                }
                NotifyOfPropertyChange(nameof(Coordinate));
            }
        }

        public string PositionString
        {
            get => positionString;
            set
            {
                positionString = value;
                NotifyOfPropertyChange(nameof(PositionString));
                
            }
        }

        public Visibility Projected2DVisibility
        {
            get => projected2DVisibility;
            set
            {
                projected2DVisibility = value;
                NotifyOfPropertyChange(nameof(Projected2DVisibility));
            }
        }

        public Visibility Geographic2DVisibility
        {
            get => geographic2DVisibility;
            set
            {
                geographic2DVisibility = value;
                NotifyOfPropertyChange(nameof(Geographic2DVisibility));
            }
        }
        #endregion Bound Properties
    }
}
