/*
 * Backs an editing dialog for one Line3D, covering its name, description, ordered 3D points and 2D
 * and 3D graphics settings. Edits live in local fields, in Line3DPointViewModels and in the two
 * graphics view models. RevertChanges loads them from the model, and SaveChanges writes them back,
 * updates the line's config and raises its change notification. The points3D snapshot, taken on
 * revert or save, is what HasChanges compares the point rows against. The point and import
 * commands are enabled only for supervisors, and HasChanges and SaveChanges do nothing for other
 * users.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Media3D;

using Caliburn.Micro;
using ColorExtensions = ElleVo.Common.Extensions.ColorExtensions;

using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Extensions;
using ElleVo.Framework;

namespace ElleVo.Line3DConnection.ViewModels
{
    internal class ConfigureLine3DViewModel : SaveableScreen
    {
        #region Fields

        private Line3D line3D;

        /// <summary>
        /// Copy of line3D.Points taken by RevertPoints and replaced by SaveChanges. HasChanges
        /// compares each row with the entry at the same index.
        /// </summary>
        private List<Point3D> points3D;

        private string name;
        private string description;
      
        private GraphicsViewModel graphicsViewModel;
        private Graphics3DViewModel graphics3DViewModel;
      
        private Line3DPointViewModel selectedLine3DPointViewModel = null;

        private RelayCommand addPointCommand;
        private RelayCommand insertPointCommand;
        private RelayCommand removePointCommand;
        private RelayCommand movePointUpCommand;
        private RelayCommand movePointDownCommand;

        private RelayCommand importLine3DCommand = null;

        #endregion
        #region Construction and Destruction
        public ConfigureLine3DViewModel(Line3D line3D, DialogButtons buttons)
            : base(buttons)
        {
            // The collection and both graphics view models must exist before Line3D is assigned,
            // because the setter calls RevertChanges, which fills them.
            this.Line3DPointViewModels = new AddRangeObservableCollection<Line3DPointViewModel>();
            this.GraphicsViewModel = new GraphicsViewModel(line3D.Graphics);
            this.Graphics3DViewModel = new Graphics3DViewModel(line3D.Graphics3D);
            this.Line3D = line3D;
        }
        #endregion
        #region Properties

        public Line3D Line3D
        {
            get { return line3D; }
            set
            {
                if (line3D != value)
                {
                    line3D = value;
                    if (line3D != null)
                    {
                        // Assigning a different, non-null line at once reloads every editable
                        // field from it, dropping pending edits. Assigning the same line does
                        // nothing.
                        this.RevertChanges();
                    }
                }
            }
        }

        #region Security

        public bool HasSupervisorRole => Security.IsSupervisor;

        public bool HasAdminRole => Security.IsAdministrator;

        #endregion
        #region Line3D Props

        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange("Name");
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (value != description)
                {
                    description = value;
                    NotifyOfPropertyChange("Description");
                }
            }
        }

        public AddRangeObservableCollection<Line3DPointViewModel> Line3DPointViewModels { get; private set; }

        public Line3DPointViewModel SelectedLine3DPointViewModel
        {
            get { return selectedLine3DPointViewModel; }
            set
            {
                if (value != selectedLine3DPointViewModel)
                {
                    selectedLine3DPointViewModel = value;
                    this.NotifyOfPropertyChange("SelectedLine3DPointViewModel");
                }
            }
        }

        public GraphicsViewModel GraphicsViewModel
        {
            get { return graphicsViewModel; }
            set
            {
                if (graphicsViewModel != value)
                {
                    graphicsViewModel = value;
                    this.NotifyOfPropertyChange("GraphicsViewModel");
                }
            }
        }

        public Graphics3DViewModel Graphics3DViewModel
        {
            get { return graphics3DViewModel; }
            set
            {
                if (graphics3DViewModel != value)
                {
                    graphics3DViewModel = value;
                    this.NotifyOfPropertyChange("Graphics3DViewModel");
                }
            }
        }

        #endregion
        #region RelayCommands
        public ICommand AddPointCommand
        {
            get
            {
                if (this.addPointCommand == null)
                {
                    // Each command is created on first access and then reused. Its can-execute
                    // check consults Security each time it runs rather than caching the result.
                    this.addPointCommand = new RelayCommand(param => this.AddPoint(), param => this.CanAddPoint());
                }

                return this.addPointCommand;
            }
        }

        public ICommand InsertPointCommand
        {
            get
            {
                if (this.insertPointCommand == null)
                {
                    this.insertPointCommand = new RelayCommand(param => this.InsertPoint(), param => this.CanInsertPoint());
                }

                return this.insertPointCommand;
            }
        }

        public ICommand RemovePointCommand
        {
            get
            {
                if (this.removePointCommand == null)
                {
                    this.removePointCommand = new RelayCommand(param => this.RemovePoint(), param => this.CanRemovePoint());
                }

                return this.removePointCommand;
            }
        }

        public ICommand MovePointUpCommand
        {
            get
            {
                if (this.movePointUpCommand == null)
                {
                    this.movePointUpCommand = new RelayCommand(param => this.MovePointUp(), param => this.CanMovePointUp());
                }

                return this.movePointUpCommand;
            }
        }

        public ICommand MovePointDownCommand
        {
            get
            {
                if (this.movePointDownCommand == null)
                {
                    this.movePointDownCommand = new RelayCommand(param => this.MovePointDown(), param => this.CanMovePointDown());
                }

                return this.movePointDownCommand;
            }
        }

        public ICommand ImportLine3DCommand
        {
            get
            {
                if (this.importLine3DCommand == null)
                {
                    this.importLine3DCommand = new RelayCommand(param => this.ImportLine3D(), param => this.CanImport3DPolyLines);
                }

                return this.importLine3DCommand;
            }
        }

        private async void ImportLine3D()
        {
            try
            {
                var importer = IoC.Get<ILine3DImporter>();
                // The imported points replace the current rows but reach the line only on
                // SaveChanges. Name, description and graphics keep their values.
                var line3D = await importer.ImportFromFileAsync(nameof(Line3D));
                var vms = new List<Line3DPointViewModel>();
                foreach (var item in line3D)
                {
                   vms.Add(new Line3DPointViewModel(item));
                }
   
                Line3DPointViewModels.Reset(vms);
            }
            catch (Exception ex)
            {
                // Any failure, including the IoC lookup, ends in a message box instead of escaping
                // this async void method.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
            }
        }

        private bool CanImport3DPolyLines => Security.IsSupervisor;

        #endregion
        #endregion
        #region Commands

        protected bool CanAddPoint()
        {
            return Security.IsSupervisor;
        }

        protected void AddPoint()
        {
            // create a point offset from the end of the line
            var point = new Point3D();
            // The offset starts from the last point of the saved line, not the last row in the
            // list. Because Point3D is a struct, an empty line gives the origin. For example, a
            // last point of (10, 20, 5) yields (11, 21, 4), and no points yields (1, 1, -1).
            var lastPoint = line3D.Points.LastOrDefault();
            point.X = lastPoint.X+1.0;
            point.Y = lastPoint.Y+1.0;
            point.Z = lastPoint.Z-1.0;
            this.AddPoint(point);
        }

        protected void AddPoint(Point3D item)
        {
            var pointVM = new Line3DPointViewModel(item);
            this.Line3DPointViewModels.Add(pointVM);
            // Selecting the new row makes it the target of the next insert, remove or move.
            this.SelectedLine3DPointViewModel = pointVM;
        }

        protected bool CanInsertPoint()
        {
            return Security.IsSupervisor;
        }

        protected void InsertPoint()
        {
            var index = this.Line3DPointViewModels.IndexOf(this.SelectedLine3DPointViewModel);

            // When nothing is selected, or the selection is not in the list, IndexOf returns -1
            // and the call falls back to appending.
            if (index < 0)
            {
                this.AddPoint();
                return;
            }

            var item = new Point3D();
            item.X = this.SelectedLine3DPointViewModel.Point3D.X - 1.0;
            item.Y = this.SelectedLine3DPointViewModel.Point3D.Y - 1.0;
            item.Z = this.SelectedLine3DPointViewModel.Point3D.Z + 1.0;

            // Inserting at the selected index places the new point before the selected one. For
            // example, a selected point of (5, 5, 5) at index 2 gives (4, 4, 6) at index 2, and
            // the old point moves to index 3.
            this.InsertPoint(index, item);
        }

        protected void InsertPoint(int index, Point3D item)
        {
            var pointVM = new Line3DPointViewModel(item);
            this.Line3DPointViewModels.Insert(index, pointVM);
            this.SelectedLine3DPointViewModel = pointVM;
        }

        protected bool CanRemovePoint()
        {
            return this.CanRemovePoint(this.SelectedLine3DPointViewModel);
        }

        protected bool CanRemovePoint(Line3DPointViewModel item)
        {
            return item != null && Security.IsSupervisor;
        }

        protected void RemovePoint()
        {
            this.RemovePoint(this.SelectedLine3DPointViewModel);
        }

        public void RemovePoint(Line3DPointViewModel item)
        {
            // Only the row is removed. The line itself is unchanged until SaveChanges.
            this.Line3DPointViewModels.Remove(item);
        }

        protected bool CanMovePointUp()
        {
            return this.CanMovePointUp(this.SelectedLine3DPointViewModel);
        }

        protected bool CanMovePointUp(Line3DPointViewModel item)
        {
            // Excluding the first row keeps MovePointUp from reinserting at index -1.
            return item != null && Security.IsSupervisor && item != this.Line3DPointViewModels.First();
        }

        protected virtual void MovePointUp()
        {
            this.MovePointUp(this.SelectedLine3DPointViewModel);
        }

        protected virtual void MovePointUp(Line3DPointViewModel item)
        {
            if (item == null) return;

            var index = this.Line3DPointViewModels.IndexOf(item);
            this.Line3DPointViewModels.RemoveAt(index);
            // The row is removed, then reinserted one position earlier; the pre-decrement gives
            // the new index. For example, index 3 becomes index 2.
            this.Line3DPointViewModels.Insert(--index, item);
        }

        protected virtual bool CanMovePointDown()
        {
            return this.CanMovePointDown(this.SelectedLine3DPointViewModel);
        }

        protected virtual bool CanMovePointDown(Line3DPointViewModel item)
        {
            // Excluding the last row keeps MovePointDown from inserting past the end of the list.
            return item != null && Security.IsSupervisor && item != this.Line3DPointViewModels.Last();
        }

        protected virtual void MovePointDown()
        {
            this.MovePointDown(this.SelectedLine3DPointViewModel);
        }

        protected virtual void MovePointDown(Line3DPointViewModel item)
        {
            if (item == null) return;

            var index = this.Line3DPointViewModels.IndexOf(item);
            this.Line3DPointViewModels.RemoveAt(index);
            // Reinserted one place later, so index 1 becomes 2. After RemoveAt the list is one
            // shorter, so the new index is at most its count.
            this.Line3DPointViewModels.Insert(++index, item);
        }

        #endregion
        #region Overrides

        protected override void OnActivate()
        {
            // Reloads from the model each time the screen activates, so edits left unsaved from an
            // earlier showing are dropped.
            RevertChanges();
            base.OnActivate();
        }

        public override bool HasChanges()
        {
            // Non-supervisors cannot save, so they never report changes.
            if (!HasSupervisorRole) return false;

            // Counts are checked first so that the loop below never reads past either list.
            if (this.Line3DPointViewModels.Count != line3D.Points.Count)
                return true;

            for (int i = 0; i < this.Line3DPointViewModels.Count; i++)
            {
                // A row counts as changed if its point differs from the snapshot at the same
                // index, or if it reports pending edits of its own.
                if (this.Line3DPointViewModels[i].Point3D != points3D[i] || this.Line3DPointViewModels[i].HasChanges())
                    return true;
            }
            
            return line3D.Name != name || line3D.Description != description 
                                       || this.GraphicsViewModel.HasChanges()
                                       || Graphics3DViewModel.HasChanges()
                                       ;
        }

        public override void SaveChanges()
        {
            if (!HasSupervisorRole) return;

            line3D.Name = this.name;
            line3D.Description = this.description;

            // SavePoints commits each edited row before reading it. The result becomes the new
            // snapshot, so the point comparison in HasChanges finds no difference right after
            // saving.
            points3D = this.SavePoints();

            // The graphics view models were built around line3D.Graphics and line3D.Graphics3D.
            // They save before those same objects are passed to UpdateConfig.
            this.GraphicsViewModel.SaveChanges();
            Graphics3DViewModel.SaveChanges();

            line3D.UpdateConfig(points3D, line3D.Graphics, line3D.Graphics3D);
            line3D.IsUpdated= true;

            // The change notification comes last, after the name, description, points and config
            // have all been written.
            line3D.NotifyConfigChanged();
        }

        private List<Point3D> SavePoints()
        {
            var list = new List<Point3D>();
            foreach (var pointVM in this.Line3DPointViewModels)
            {
                // Only rows with pending edits are committed. Every row's point is collected in
                // list order.
                if (pointVM.HasChanges()) pointVM.SaveChanges();
                list.Add(pointVM.Point3D);
            }

            return list; 
        }

        public override void RevertChanges()
        {
            // Assigning through the properties raises change notifications for the bound name and
            // description.
            this.Name = line3D.Name;
            this.Description = line3D.Description;
            this.GraphicsViewModel.RevertChanges();
            Graphics3DViewModel.RevertChanges();
            this.RevertPoints();
        }

        public virtual void RevertPoints()
        {
            // The snapshot is a separate list of Point3D values, so editing the rows never alters
            // it.
            points3D = line3D.Points.ToList();
            var PointVMs = new List<Line3DPointViewModel>();
            foreach (var item in points3D)
            {
                PointVMs.Add(new Line3DPointViewModel(item));
            }

            // Reset is marshalled to the application's dispatcher, and Invoke waits for it, so the
            // rows are in place when RevertPoints returns.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                this.Line3DPointViewModels.Reset(PointVMs);
            });
        }
        #endregion
    }
}
