/*
 * Base for view models: setters raise PropertyChanged only when a value really changes,
 * CloseRequest tells the view to close with an optional dialog result, and Dispose hands off to an
 * overridable hook. The Dirty delegate is static, so every instance shares it and SetDirty on any
 * view model invokes the same callbacks. Subclasses raise notifications through OnPropertyChanged
 * or RaisePropertyChanged from their own setters.
 */
using ElleVo.Common.Events;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace ElleVo.Common.ViewModel
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/hh563373.aspx
    /// </summary>
    [DataContract]
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        #region Fields
        protected string displayName;
        protected string shortName;

        protected ViewModelBase()
        {

        }

        public delegate void SetDirtyDelegate();
        public static SetDirtyDelegate Dirty;

        #endregion Fields

        #region Properties
        public virtual string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                // Strings compare by value, so assigning an equal string raises no notification.
                if (displayName != value)
                {
                    displayName = value;
                    OnPropertyChanged(nameof(this.DisplayName));
                }
            }
        }

        public virtual string ShortName
        {
            get
            {
                return shortName;
            }
            set
            {
                if (shortName != value)
                {
                    shortName = value;
                    OnPropertyChanged(nameof(this.ShortName));
                }
            }
        }

        bool? dialogResult;
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                // Nullable comparison treats null as equal only to null, so going from false to
                // null still notifies.
                if (value != dialogResult)
                {
                    dialogResult = value;
                    OnPropertyChanged(nameof(this.DialogResult));
                }
            }
        }

        #endregion Properties

        #region Events

        public event EventHandler<CloseRequestEventArgs> CloseRequest;

        #endregion

        #region Methods
        public virtual void RaiseCloseRequest()
        {
            if (this.CloseRequest != null)
            {
                // An exception from a subscriber is caught and dropped, so the caller never sees
                // it, and subscribers after the failing one are not invoked.
                try
                {
                    this.CloseRequest(this, new CloseRequestEventArgs(null));
                }
                catch (Exception)
                {
                    //Nothing we can do here but carry on
                }
            }
        }

        /// <summary>
        /// Same as the parameterless overload, which passes null, but forwards the given result in
        /// the event args.
        /// </summary>
        public virtual void RaiseCloseRequest(bool? dialogResult)
        {
            if (this.CloseRequest != null)
            {

                try
                {

                    this.CloseRequest(this, new CloseRequestEventArgs(dialogResult));
                }
                catch (Exception)
                {
                    //Nothing we can do here but carry on
                }
            }
        }


        /// <summary>
        /// Checks that the property exists on this object
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // An empty name conventionally means all properties changed, so it is always accepted.
            if (propertyName == string.Empty)
            { return; }

            // TypeDescriptor inspects the runtime type, so properties declared in subclasses are
            // found too. Calls to this method are removed from builds without DEBUG.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                var msg = "Invalid property name: " + propertyName;

                // The flag is false unless a subclass overrides it, so by default an unknown name
                // is silently accepted.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }
        #endregion
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps a subscriber that unsubscribes between the null check and
            // the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        /// <summary>
        /// With no argument, CallerMemberName fills in the calling member, so a property setter can
        /// call this without naming itself.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string property = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)  handler(this, new PropertyChangedEventArgs(property));
        }
        #endregion Methods

        #region IDisposable Members
        /// <summary>
        /// http://stackoverflow.com/questions/1279210/how-do-i-prevent-servicelocator-from-returning-the-same-object
        /// </summary>
        public void Dispose()
        {
            // Subclasses release their own resources by overriding OnDispose.
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
        #endregion

        public void SetDirty()
        {
            Dirty();
        }
    }
}
