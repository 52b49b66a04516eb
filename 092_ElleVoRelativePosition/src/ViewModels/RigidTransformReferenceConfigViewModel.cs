/*
 * Wraps one RigidTransformReferenceConfig for editing and pairs a Geographic2D data source with
 * each of its two CRS ids. The constructor finds both sources by the stored ids through the
 * property setters. Picking a source writes its Id straight into Config, which is the object
 * passed in, not a copy. A null value or a source of another type clears the selection and leaves
 * the stored id unchanged.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.RelativePosition.Models;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common;
using ElleVo.Framework;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class RigidTransformReferenceConfigViewModel : BindableObject
    {
        #region Fields

        private DataSource<Geographic2DObservation> geographic2DDataSourceCrs1;
        private DataSource<Geographic2DObservation> geographic2DDataSourceCrs2;

        #endregion Fields

        #region Constructors

        public RigidTransformReferenceConfigViewModel(RigidTransformReferenceConfig config)
        {
            Config = config;
            // When a lookup returns null, the setter stores null and keeps the existing
            // Crs1ReferenceId, so an unresolved id survives.
            Geographic2DDataSourceCrs1 = RealTimeObservationService.FindDataSource<Geographic2DObservation>(Config.Crs1ReferenceId);
            Geographic2DDataSourceCrs2 = RealTimeObservationService.FindDataSource<Geographic2DObservation>(Config.Crs2ReferenceId);
        }

        #endregion Constructors

        #region Properties

        public RigidTransformReferenceConfig Config { get; }

        public IEnumerable<DataSource> Geographic2DDataSources
        {
            // Both CRS sides choose from this same list, which is queried again on every get.
            get { return RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>(); }
        }

        public DataSource Geographic2DDataSourceCrs1
        {
            get
            {
                return geographic2DDataSourceCrs1;
            }

            set
            {
                if (geographic2DDataSourceCrs1 != value)
                {
                    // The 'as' cast turns a non-Geographic2D source into null; the id is only
                    // written when the cast succeeds.
                    geographic2DDataSourceCrs1 = value as DataSource<Geographic2DObservation>;
                    if (geographic2DDataSourceCrs1 is not null)
                    {
                        Config.Crs1ReferenceId = geographic2DDataSourceCrs1.Id;
                    }

                    NotifyOfPropertyChange(nameof(Geographic2DDataSourceCrs1));
                }
            }
        }

        public DataSource Geographic2DDataSourceCrs2
        {
            get
            {
                return geographic2DDataSourceCrs2;
            }

            set
            {
                if (geographic2DDataSourceCrs2 != value)
                {
                    // Mirrors the first setter but writes Crs2ReferenceId; choosing the same
                    // source for both sides is not prevented here.
                    geographic2DDataSourceCrs2 = value as DataSource<Geographic2DObservation>;
                    if (geographic2DDataSourceCrs2 is not null)
                    {
                        Config.Crs2ReferenceId = geographic2DDataSourceCrs2.Id;
                    }

                    NotifyOfPropertyChange(nameof(Geographic2DDataSourceCrs2));
                }
            }
        }

        #endregion Properties
    }
}
