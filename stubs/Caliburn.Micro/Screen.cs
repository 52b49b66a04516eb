// Stand-in for Caliburn.Micro 3.x: Screen, a view model with a lifecycle (initialize, activate, deactivate, close).
using System;

namespace Caliburn.Micro
{
    /// <summary>A base implementation of <see cref="IScreen"/>.</summary>
    public class Screen : ViewAware, IScreen, IChild
    {
        private bool isActive;
        private bool isInitialized;
        private object parent;
        private string displayName;

        /// <summary>Creates an instance of the screen.</summary>
        public Screen()
        {
            displayName = GetType().FullName;
        }

        /// <summary>Gets or Sets the Parent <see cref="IConductor"/>.</summary>
        public virtual object Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                NotifyOfPropertyChange(nameof(Parent));
            }
        }

        /// <summary>Gets or Sets the Display Name.</summary>
        public virtual string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }

        /// <summary>Indicates whether or not this instance is currently active.</summary>
        public bool IsActive
        {
            get { return isActive; }
            private set
            {
                isActive = value;
                NotifyOfPropertyChange(nameof(IsActive));
            }
        }

        /// <summary>Indicates whether or not this instance is currently initialized.</summary>
        public bool IsInitialized
        {
            get { return isInitialized; }
            private set
            {
                isInitialized = value;
                NotifyOfPropertyChange(nameof(IsInitialized));
            }
        }

        /// <summary>Raised after activation occurs.</summary>
        public event EventHandler<ActivationEventArgs> Activated = delegate { };

        /// <summary>Raised before deactivation.</summary>
        public event EventHandler<DeactivationEventArgs> AttemptingDeactivation = delegate { };

        /// <summary>Raised after deactivation.</summary>
        public event EventHandler<DeactivationEventArgs> Deactivated = delegate { };

        void IActivate.Activate()
        {
            if (IsActive)
            {
                return;
            }

            var initialized = false;

            if (!IsInitialized)
            {
                IsInitialized = initialized = true;
                OnInitialize();
            }

            IsActive = true;
            OnActivate();

            Activated(this, new ActivationEventArgs { WasInitialized = initialized });
        }

        /// <summary>Called when initializing.</summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>Called when activating.</summary>
        protected virtual void OnActivate()
        {
        }

        void IDeactivate.Deactivate(bool close)
        {
            if (IsActive || (IsInitialized && close))
            {
                AttemptingDeactivation(this, new DeactivationEventArgs { WasClosed = close });

                IsActive = false;
                OnDeactivate(close);

                Deactivated(this, new DeactivationEventArgs { WasClosed = close });

                if (close)
                {
                    Views.Clear();
                }
            }
        }

        /// <summary>Called when deactivating.</summary>
        /// <param name="close">Indicates whether this instance will be closed.</param>
        protected virtual void OnDeactivate(bool close)
        {
        }

        /// <summary>Called to check whether or not this instance can close.</summary>
        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Tries to close this instance by asking its Parent to close it (a conductor), or, failing
        /// that, by closing the attached view (a window or popup).
        /// </summary>
        /// <param name="dialogResult">The dialog result.</param>
        public virtual void TryClose(bool? dialogResult = null)
        {
            PlatformProvider.Current.GetViewCloseAction(this, Views.Values, dialogResult).OnUIThread();
        }
    }
}
