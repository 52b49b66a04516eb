/*
 * Shows the name and latest result of a local rigid transform calculation. The constructor copies
 * the name and then subscribes to ConfigChanged to keep it current. The UpdateData override reads
 * the result through the calculation's state, and OnDispose removes the subscription.
 */
using ElleVo.Common.ViewModel;
using ElleVo.RelativePosition.Models;
using System;

namespace ElleVo.RelativePosition.ViewModels
{
    internal class RigidTransformLocalStatusViewModel : RealTimeUIViewModelBase
    {
        private readonly RigidTransformLocal rigidTransformLocal;
        private RigidTransformLocalResult rigidTransformLocalResult;
        private string name;

        public RigidTransformLocalStatusViewModel(RigidTransformLocal rigidTransformLocal)
        {
            this.rigidTransformLocal = rigidTransformLocal;
            // Name is filled before subscribing, so it is set even if ConfigChanged never fires.
            this.UpdateConfigFromModel();
            this.rigidTransformLocal.ConfigChanged += OnCalculationConfigChanged;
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

        public RigidTransformLocalResult RidgidTransformLocalResult
        {
            get { return this.rigidTransformLocalResult; }
            private set
            {
                // The notification is raised only when a different result is assigned.
                if (this.rigidTransformLocalResult != value)
                {
                    this.rigidTransformLocalResult = value;
                    RaisePropertyChanged("RidgidTransformLocalResult");
                }
            }
        }

        private void OnCalculationConfigChanged(object sender, EventArgs e)
        {
            UpdateConfigFromModel();
        }

        private void UpdateConfigFromModel()
        {
            this.Name = this.rigidTransformLocal.Name;
        }

        protected override void UpdateData()
        {
            // A null calculation or a null state yields a null result instead of an exception.
            this.RidgidTransformLocalResult = this.rigidTransformLocal?.RigidTransformLocalState?.RigidTransformLocalResult;
        }

        protected override void OnDispose()
        {
            // Without this, the calculation's event would keep a reference to this view model and
            // keep updating its Name after disposal.
            this.rigidTransformLocal.ConfigChanged -= OnCalculationConfigChanged;
            base.OnDispose();
        }
    }
}
