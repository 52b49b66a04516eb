/*
 * Shows the name and latest result of a rigid transform calculation. The name comes from the
 * calculation at construction and again on every ConfigChanged event. The UpdateData override
 * pulls the result through the calculation's state, and OnDispose drops the event subscription.
 */
using ElleVo.Common.ViewModel;
using ElleVo.RelativePosition.Models;
using System;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class RigidTransformStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly RigidTransform rigidTransform;
        private RidgidTransformResult ridgidTransformResult;
        private string name;

        public RigidTransformStatusViewModel(RigidTransform rigidTransform)
        {
            this.rigidTransform = rigidTransform;
            // The name is set before subscribing, so it has a value even if ConfigChanged never
            // fires.
            this.UpdateConfigFromModel();
            this.rigidTransform.ConfigChanged += OnCalculationConfigChanged;
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public RidgidTransformResult RidgidTransformResult
        {
            get { return this.ridgidTransformResult; }
            private set
            {
                // Notifies only when a different result object is assigned.
                if (this.ridgidTransformResult != value)
                {
                    this.ridgidTransformResult = value;
                    RaisePropertyChanged("RidgidTransformResult");
                }
            }
        }

        private void OnCalculationConfigChanged(object sender, EventArgs e)
        {
            UpdateConfigFromModel();
        }

        private void UpdateConfigFromModel()
        {
            this.Name = this.rigidTransform.Name;
        }

        protected override void UpdateData()
        {
            // Null-conditional access turns a missing calculation or state into a null result
            // rather than an exception.
            this.RidgidTransformResult = this.rigidTransform?.RigidTransformState?.RidgidTransformResult;
        }

        protected override void OnDispose()
        {
            // Unsubscribing stops the calculation's event from holding on to this view model and
            // from updating its Name after disposal.
            this.rigidTransform.ConfigChanged -= OnCalculationConfigChanged;
            base.OnDispose();
        }
    }
}
