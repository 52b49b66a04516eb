/*
 * Edit model for a dynamic remote target that adds a selectable lever-arm data source to the
 * fields the base view model handles. The edited source is loaded from the model on construction
 * and on revert, compared with the model to detect changes, and written back on save together with
 * name, description and sample period.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Framework;
using ElleVo.RemoteMotion.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.RemoteMotion.ViewModels
{
    class DynamicTargetViewModel : RemoteTargetViewModel
    {
        public DynamicTargetViewModel(DynamicTarget dynamicTarget)
            : base(dynamicTarget)
        {
            UpdateFromModel(dynamicTarget);
        }
        public DynamicTarget DynamicTarget { get { return base.remoteTarget as DynamicTarget; } }

        public IEnumerable<DataSource<LeverArmObservation>> LeverArmDataSources
        {
            get
            {
                // Re-queried on every read from all data sources the real-time service holds at
                // that moment.
                return RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<LeverArmObservation>>();
            }
        }

        DataSource<LeverArmObservation> leverArmDataSource;
        public DataSource<LeverArmObservation> LeverArmDataSource
        {
            get { return leverArmDataSource; }
            set
            {
                // Raises the change notification only when the selection actually differs.
                if (value != leverArmDataSource)
                {
                    leverArmDataSource = value; NotifyOfPropertyChange("LeverArmDataSource");
                }
            }
        }

        void UpdateFromModel(DynamicTarget value)
        {
            LeverArmDataSource = value.LeverArmDataSource;
        }
        /// <summary>
        /// A target of another subtype always counts as changed; otherwise either the base fields
        /// or the lever-arm source must differ.
        /// </summary>
        public override bool HasRemoteTargetChanged(RemoteTarget value)
        {
            if (!(value is DynamicTarget))
            {
                return true;
            }
            return base.HasRemoteTargetChanged(value) ||  (DynamicTarget.LeverArmDataSource != (value as DynamicTarget).LeverArmDataSource);
        }

        public override bool HasChanges()
        {
            return base.HasChanges() || (DynamicTarget.LeverArmDataSource != leverArmDataSource);

        }
        public override void SaveChanges()
        {
            DynamicTarget.Update(Name, Description, leverArmDataSource, this.BodyLinearZVelocityRmsSamplePeriod);
        }

        /// <summary>
        /// Restores this class's field from the model first, then lets the base revert its own
        /// fields.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel(DynamicTarget);
            base.RevertChanges();
        }
    }
}
