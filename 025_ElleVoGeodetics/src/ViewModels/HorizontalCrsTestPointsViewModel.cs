/*
 * A screen that lists a model's horizontal CRS test points for editing, with every row sharing one
 * list of CRS view models. UpdateFromModel rebuilds the rows from copies of the model's points, so
 * edits stay off the model until SaveChanges passes the edited points to
 * model.UpdateHorizontalCrsTestPoints and reloads them. The constructor does not load anything, so
 * the list stays empty until UpdateFromModel is called. The save and revert commands are enabled
 * only while HasChanges finds a difference, and adding or deleting requires
 * Security.IsAdministrator.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics.Models;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.Geodetics.ViewModels
{
    internal class HorizontalCrsTestPointsViewModel : Screen
    {
        #region Private Members

        private readonly GeodesyModel model;
        private HorizontalCrsTestPointViewModel selectedHorizontalCrsTestPointViewModel;

        #endregion Private Members

        #region Components and Services

        #endregion Components and Services

        #region Constructors

        public HorizontalCrsTestPointsViewModel(GeodesyModel model,
                                                IObservableCollection<HorizontalCrsViewModel> horizontalCrsViewModels)
        {
            this.model = model;
            HorizontalCrsViewModels = horizontalCrsViewModels;
            // Starts empty; UpdateFromModel fills it.
            HorizontalCrsTestPointViewModels = new BindableCollection<HorizontalCrsTestPointViewModel>();
        }

        #endregion Constructors

        #region Bound Properties

        public IObservableCollection<HorizontalCrsViewModel> HorizontalCrsViewModels { get; }
        public BindableCollection<HorizontalCrsTestPointViewModel> HorizontalCrsTestPointViewModels { get; }
        public HorizontalCrsTestPointViewModel SelectedHorizontalCrsTestPointViewModel
        {
            get => selectedHorizontalCrsTestPointViewModel;
            set
            {
                if (value == selectedHorizontalCrsTestPointViewModel)
                {
                    return;
                }
                selectedHorizontalCrsTestPointViewModel = value;
                NotifyOfPropertyChange(nameof(SelectedHorizontalCrsTestPointViewModel));
            }
        }

        #endregion Bound Properties
        
        #region Commands

        /// <summary>
        /// A new RelayCommand is built on every read; the same holds for the other commands below.
        /// </summary>
        public ICommand AddHorizontalCrsTestPointCommand
        {
            get => new RelayCommand((param) => AddHorizontalCrsTestPoint(),
                                    (param) => CanAddHorizontalCrsTestPoint);
        }

        /// <summary>
        /// The new row is selected at once, and its constructor picks its CRS from the shared list.
        /// </summary>
        void AddHorizontalCrsTestPoint()
        {
            var newItem = new HorizontalCrsTestPointViewModel(new HorizontalCrsTestPoint(), HorizontalCrsViewModels);
            HorizontalCrsTestPointViewModels.Add(newItem);
            SelectedHorizontalCrsTestPointViewModel = newItem;
        }

        bool CanAddHorizontalCrsTestPoint
        {
            get => Security.IsAdministrator;
        }

        public ICommand DeleteHorizontalCrsTestPointCommand
        {
            get => new RelayCommand((param) => DeleteHorizontalCrsTestPoint(),
                                    (param) => CanDeleteHorizontalCrsTestPoint);
        }

        /// <summary>
        /// Selects a neighbour after removal, with the index held in -1..Count-1. From [A, B, C],
        /// deleting B selects C, deleting A selects B, and deleting C selects B. Deleting the only
        /// row leaves -1, so FirstOrDefault on the empty list selects null.
        /// </summary>
        void DeleteHorizontalCrsTestPoint()
        {
            if (SelectedHorizontalCrsTestPointViewModel == null) return;

            var i = HorizontalCrsTestPointViewModels.IndexOf(SelectedHorizontalCrsTestPointViewModel);
            HorizontalCrsTestPointViewModels.RemoveAt(i);
            i = MathHelpers.Clamp(i, -1, HorizontalCrsTestPointViewModels.Count - 1);
            SelectedHorizontalCrsTestPointViewModel = i > 0 ? HorizontalCrsTestPointViewModels[i] : HorizontalCrsTestPointViewModels.FirstOrDefault();
        }

        bool CanDeleteHorizontalCrsTestPoint
        {
            get => SelectedHorizontalCrsTestPointViewModel != null && Security.IsAdministrator;
        }

        #endregion Commands

        #region Public Methods

        /// <summary>
        /// Each row wraps a copy made by new HorizontalCrsTestPoint(i), so editing a row does not
        /// alter the model's point. The selection is not reset.
        /// </summary>
        public void UpdateFromModel()
        {
            HorizontalCrsTestPointViewModels.Clear();
            HorizontalCrsTestPointViewModels.AddRange(model.HorizontalCrsTestPoints.Select(i => new HorizontalCrsTestPointViewModel(new HorizontalCrsTestPoint(i), HorizontalCrsViewModels)));
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Compares in order, using the element equality of HorizontalCrsTestPoint, so reordering
        /// rows also counts as a change.
        /// </summary>
        bool HasChanges()
        {
            return !model.HorizontalCrsTestPoints.SequenceEqual(HorizontalCrsTestPointViewModels.Select(i => i.TestPoint));
        }

        /// <summary>
        /// Reloading after the update turns the rows back into fresh copies of what the model now
        /// holds.
        /// </summary>
        void SaveChanges()
        {
            model.UpdateHorizontalCrsTestPoints(HorizontalCrsTestPointViewModels.Select(i => i.TestPoint));
            UpdateFromModel();
        }

        #endregion Private Methods

        #region General Commands

        /// <summary>
        /// CanExecute calls HasChanges, which compares the full lists each time the command state
        /// is queried.
        /// </summary>
        public ICommand SaveChangesCommand
        {
            get => new RelayCommand((param) => SaveChanges(),
                                    (param) => HasChanges());
        }

        public ICommand RevertChangesCommand
        {
            get => new RelayCommand((param) => UpdateFromModel(),
                                    (param) => HasChanges());
        }

        #endregion General Commands
    }
}
