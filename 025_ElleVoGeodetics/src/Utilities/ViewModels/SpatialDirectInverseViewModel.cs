/*
 * Computes the spatial inverse between two geographic points: the ellipsoidal distance and
 * bearing, and a terrain distance that also uses each point's depth and geoid separation, with
 * optional depth averaging. Every input setter recomputes at once, calling Direct when isDirect is
 * set and Inverse otherwise, and then writes the value to application settings. The start and end
 * latitude and longitude use the same settings keys as GeoDirectInverseViewModel, so points
 * entered in one window are loaded by the other when it is next created. Direct only moves the end
 * point from the ellipsoidal distance and bearing. Inverse fills the ellipsoidal and terrain
 * distances and the ellipsoidal bearing.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Controls;
using ElleVo.Geodetics.Extensions;
using ElleVo.Geodetics.Utilities.Views;
using System.ComponentModel;
using System.Windows;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    public class SpatialDirectInverseViewModel : WindowBase
    {
        /// <summary>
        /// Starts in inverse mode, so the constructor and early setters call Inverse.
        /// </summary>
        private bool isDirect = false;
        private bool needsUpdate = true;

        private Geographic2D startGeo;
        private Length startDepth;
        private Length startGeoidSeparation;
        private Geographic2D endGeo;
        private Length endDepth;
        private Length endGeoidSeparation;
        private bool useAverageDepth = false;

        public Length ellipsoidDistance;
        private Angle ellipsoidBearing;

        public Length terrainDistance;
        private Angle terrainBearing;

        #region Constructor

        /// <summary>
        /// LoadSettings writes the fields rather than the properties, so loading neither
        /// recalculates nor saves. The derived values are then seeded, and Inverse fills them from
        /// the loaded points.
        /// </summary>
        public SpatialDirectInverseViewModel(SolutionType type)
        {
            DisplayName = "Spatial Inverse";
            LoadSettings();
            ellipsoidDistance = Length.FromDistance(0);
            ellipsoidBearing = Angle.Empty;
            terrainDistance = Length.FromDistance(0);
            terrainBearing = Angle.Empty;
            Inverse();
        }

        /// <summary>
        /// Each setting is read in its own try block with its own default: a default Geographic2D
        /// for positions, zero elevation for depths and separations, and false for averaging.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                startGeo = new Geographic2D(Properties.Settings.Default.DirectInverseStartLat, Properties.Settings.Default.DirectInverseStartLong);
            }
            catch
            {
                startGeo = new Geographic2D();
            }
            try
            {
                startDepth = Length.FromElevation(Properties.Settings.Default.DirectInverseStartDepth);
            }
            catch
            {
                startDepth = Length.FromElevation(0);
            }
            try
            {
                startGeoidSeparation = Length.FromElevation(Properties.Settings.Default.DirectInverseStartGeoidSeparation);
            }
            catch
            {
                startGeoidSeparation = Length.FromElevation(0);
            }
            try
            {
                endGeo = new Geographic2D(Properties.Settings.Default.DirectInverseEndLat, Properties.Settings.Default.DirectInverseEndLong);
            }
            catch
            {
                endGeo = new Geographic2D();
            }
            try
            {
                endDepth = Length.FromElevation(Properties.Settings.Default.DirectInverseEndDepth);
            }
            catch
            {
                endDepth = Length.FromElevation(0);
            }
            try
            {
                endGeoidSeparation = Length.FromElevation(Properties.Settings.Default.DirectInverseEndGeoidSeparation);
            }
            catch
            {
                endGeoidSeparation = Length.FromElevation(0);
            }
            try
            {
                useAverageDepth = Properties.Settings.Default.DirectInverseUseAverageHeight;
            }
            catch
            {
                useAverageDepth = false;
            }
        }

        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Switching to inverse mode recalculates at once from the current points. Switching to
        /// direct only refreshes EndGeo, which keeps its value until an input changes.
        /// </summary>
        public bool IsDirect
        {
            get { return isDirect; }
            set
            {
                isDirect = value;
                if (isDirect)
                {
                    NotifyOfPropertyChange(() => EndGeo);
                }
                else
                {
                    Inverse();
                    NotifyOfPropertyChange(() => EllipsoidDistance);
                    NotifyOfPropertyChange(() => EllipsoidBearing);
                    NotifyOfPropertyChange(() => TerrainDistance);
                    NotifyOfPropertyChange(() => TerrainBearing);
                }
            }
        }

        public bool NeedsUpdate
        {
            get { return needsUpdate; }
            set
            {
                needsUpdate = value;
                NotifyOfPropertyChange(() => NeedsUpdate);
            }
        }

        /// <summary>
        /// The notice is raised before recalculating, and recalculating happens before saving. The
        /// point is saved only when it is not null.
        /// </summary>
        public Geographic2D StartGeo
        {
            get { return startGeo; }
            set 
            { 
                startGeo = value;
                NotifyOfPropertyChange(() => StartGeo);

                if (isDirect)
                {
                    Direct();
                }
                else
                {
                    Inverse();
                }

                if (startGeo != null)
                {
                    Properties.Settings.Default.DirectInverseStartLat = startGeo.Lat.DecimalDegrees;
                    Properties.Settings.Default.DirectInverseStartLong = startGeo.Lon.DecimalDegrees;
                    Properties.Settings.Default.Save();
                }
            }
        }

        public Length StartDepth
        {
            get { return startDepth; }
            set
            {
                startDepth = value;
                NotifyOfPropertyChange(() => StartDepth);

                if (isDirect)
                {
                    Direct();
                }
                else
                {
                    Inverse();
                }

                // Only a valid depth is stored, as the value of its elevation form, which
                // LoadSettings reads back through Length.FromElevation.
                if (startDepth.IsValid)
                {
                    Properties.Settings.Default.DirectInverseStartDepth = startDepth.ToElevation().Value;
                    Properties.Settings.Default.Save();
                }
            }
        }

        public Length StartGeoidSeparation
        {
            get { return startGeoidSeparation; }
            set
            {
                startGeoidSeparation = value;
                NotifyOfPropertyChange(() => StartGeoidSeparation);

                if (isDirect)
                {
                    Direct();
                }
                else
                {
                    Inverse();
                }

                if (startGeoidSeparation.IsValid)
                {
                    Properties.Settings.Default.DirectInverseStartGeoidSeparation = startGeoidSeparation.ToElevation().Value;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// In direct mode this setter only notifies, because Direct itself assigns EndGeo through
        /// here and calling Direct again would recurse without end. In inverse mode a new end point
        /// triggers Inverse, whose own notices cover the derived values.
        /// </summary>
        public Geographic2D EndGeo
        {
            get { return endGeo; }
            set
            {
                endGeo = value;

                if (isDirect)
                {
                    NotifyOfPropertyChange(() => EndGeo);
                }
                else
                {
                    Inverse();
                }

                if (endGeo != null)
                {
                    Properties.Settings.Default.DirectInverseEndLat = endGeo.Lat.DecimalDegrees;
                    Properties.Settings.Default.DirectInverseEndLong = endGeo.Lon.DecimalDegrees;
                    Properties.Settings.Default.Save();
                }
            }
        }

        public Length EndDepth
        {
            get { return endDepth; }
            set
            {
                endDepth = value;
                NotifyOfPropertyChange(() => EndDepth);

                if (isDirect)
                {
                    Direct();
                }
                else
                {
                    Inverse();
                }

                if (endDepth.IsValid)
                {
                    Properties.Settings.Default.DirectInverseEndDepth = endDepth.ToElevation().Value;
                    Properties.Settings.Default.Save();
                }
            }
        }

        public Length EndGeoidSeparation
        {
            get { return endGeoidSeparation; }
            set
            {
                endGeoidSeparation = value;
                NotifyOfPropertyChange(() => EndGeoidSeparation);

                if (isDirect)
                {
                    Direct();
                }
                else
                {
                    Inverse();
                }

                if (endGeoidSeparation.IsValid)
                {
                    Properties.Settings.Default.DirectInverseEndGeoidSeparation = endGeoidSeparation.ToElevation().Value;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// The flag is saved whatever its value, since both true and false are stored choices.
        /// </summary>
        public bool UseAverageDepth
        {
            get { return useAverageDepth; }
            set 
            { 
                useAverageDepth = value;
                NotifyOfPropertyChange(() => UseAverageDepth);

                if (isDirect)
                {
                    Direct();
                }
                else
                {
                    Inverse();
                }

                Properties.Settings.Default.DirectInverseUseAverageHeight = useAverageDepth;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// The distance and bearing setters drive only Direct. In inverse mode the value is stored
        /// until the next Inverse overwrites it.
        /// </summary>
        public Length EllipsoidDistance
        {
            get { return ellipsoidDistance; }
            set
            {
                ellipsoidDistance = value;

                if (isDirect)
                {
                    Direct();
                }
            }
        }

        public Angle EllipsoidBearing
        {
            get { return ellipsoidBearing; }
            set
            {
                ellipsoidBearing = value;

                if (isDirect)
                {
                    Direct();
                }
            }
        }

        public Length TerrainDistance
        {
            get { return terrainDistance; }
            set
            {
                terrainDistance = value;

                if (isDirect)
                {
                    Direct();
                }
            }
        }

        public Angle TerrainBearing
        {
            get { return terrainBearing; }
            set
            {
                terrainBearing = value;

                if (isDirect)
                {
                    Direct();
                }
            }
        }
        #endregion //Properties

        #region Methods

        /// <summary>
        /// Assigns through the EndGeo property rather than the field, so the new end point is
        /// notified and saved. Only the ellipsoidal distance and bearing are used.
        /// </summary>
        private void Direct()
        {
            EndGeo = Geodesy.Instance.Working.Direct(startGeo, ellipsoidDistance, ellipsoidBearing);
        }

        /// <summary>
        /// Writes the backing fields directly rather than the properties, because the distance and
        /// bearing setters would call Direct in direct mode. It raises the change notices itself at
        /// the end.
        /// </summary>
        private void Inverse()
        {
            Length distance;
            // The bearing comes back straight into ellipsoidBearing through the out parameter. The
            // range is converted with ToDistance before it is stored.
            Geodesy.Instance.Working.Inverse(startGeo, endGeo, out distance, out ellipsoidBearing);
            ellipsoidDistance = distance.ToDistance();

            // Needs the ellipsoidal distance just computed, so this call must follow the one
            // above. Each depth is passed through Inverse() before the call.
            distance = Geodesy.Instance.Working.TerrainDistance(startGeo, startDepth.Inverse(), startGeoidSeparation, endGeo, endDepth.Inverse(), endGeoidSeparation, ellipsoidDistance, useAverageDepth);
            terrainDistance = distance.ToDistance();

            // Notices are raised only after all fields are set, so bound views never see a partly
            // updated set of values.
            NotifyOfPropertyChange(() => EllipsoidDistance);
            NotifyOfPropertyChange(() => EllipsoidBearing);
            NotifyOfPropertyChange(() => TerrainDistance);
            NotifyOfPropertyChange(() => TerrainBearing);
        }
        #endregion //Methods
    }
}
