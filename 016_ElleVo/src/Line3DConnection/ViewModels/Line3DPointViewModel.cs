/*
 * Edits one Point3D as a geographic position and an elevation. Loading converts the projected X
 * and Y through the working geodesy's GridToGeo, and converts Z from an elevation length. Saving
 * projects the edited values back into X, Y and Z. A nullable flag caches whether the edits differ
 * from the loaded baseline.
 */
using System.Windows.Media.Media3D;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Line3DConnection.ViewModels
{
    public class Line3DPointViewModel : ViewModelBase
    {
        public Line3DPointViewModel(Point3D point3D)
        {
            Point3D = point3D;
        }

        public Point3D Point3D
        {
            get { return point3D; }
            protected set
            {
                // A different point reloads the edit values from it; the flag is then reset to
                // null so that HasChanges recomputes it on its next call.
                if (point3D != value)
                {
                    point3D = value;
                    RevertChanges();
                    hasChanges = null;
                }
            }
        }

        public Geographic2D Geographic2D
        {
            get { return geographic2D; }
            set
            {
                if (value != geographic2D)
                {
                    geographic2D = value;
                    // Any edit drops the cached answer, so HasChanges compares again.
                    hasChanges = null;
                    RaisePropertyChanged("Geographic2D");
                }
            }
        }

        public Length Elevation
        {
            get { return elevation; }
            set
            {
                if (value != elevation)
                {
                    elevation = value;
                    hasChanges = null;
                    RaisePropertyChanged("Elevation");
                }
            }
        }

        public bool HasChanges()
        {
            if (!hasChanges.HasValue)
                hasChanges = (point3DGeo2D != geographic2D) || (point3DElevation != elevation);

            return hasChanges.Value;
        }

        public void SaveChanges()
        {
            // point3D is a struct field, so these writes change this view model's own copy, which
            // is read back through Point3D.
            if (HasChanges())
            {
                point3DGeo2D = Geographic2D;
                var projectedCoordinate = point3DGeo2D.ToProjected2D();
                // X and Y take the projected easting and northing in projected-2D units, and Z
                // takes Elevation in elevation units.
                point3D.X = projectedCoordinate.Easting.ToProjected2D().Value;
                point3D.Y = projectedCoordinate.Northing.ToProjected2D().Value;
                point3D.Z = Elevation.ToElevation().Value;
                hasChanges = false;
            }
        }

        public void RevertChanges()
        {
            // The baseline is kept apart from the edited value, which starts as a new Geographic2D
            // built from it.
            point3DGeo2D = Geodetics.Geodesy.Instance.Working.GridToGeo(new Projected2D(Length.FromProjected2D(point3D.X), Length.FromProjected2D(point3D.Y)));
            Geographic2D = new Geographic2D(point3DGeo2D);

            point3DElevation = Common.Units.Length.FromElevation(point3D.Z);
            Elevation = point3DElevation;

            // The setters above reset the flag to null, so it is set to false here after loading.
            hasChanges = false;
        }

        private bool? hasChanges;
        private Point3D point3D;
        private Geographic2D point3DGeo2D;
        private Length point3DElevation;
        private Geographic2D geographic2D;
        private Length elevation;
    }
}
