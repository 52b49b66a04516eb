/*
 * Tracks a one-way sealed flag. Setters call VerifyNotSealed before changing state, so once Seal
 * has run, any later change attempt throws InvalidOperationException.
 */
using System;
using Infragistics.Shared;


namespace Infragistics.Documents.Reports
{
    /// <summary>
    /// Provides a convenient base class that all classes that can be seal may inherit from.
    /// </summary>
    internal class SealableBase : ISealable
    {
        #region Memebers
        /// <summary>
        /// Starts false, and being private it is never reset, so sealing is permanent.
        /// </summary>
        private bool isSealed;
        #endregion //Memebers

        #region Methods

        #region Public
        public virtual void Seal()
        {
            this.isSealed = true;
        }

        /// <summary>
        /// Takes any ISealable, so types such as ColorBlend that keep their own flag share this
        /// check.
        /// </summary>
        public static void VerifyNotSealed(ISealable instance)
        {
            if (instance == null)
                throw new ArgumentNullException("instance");

            if (instance.IsSealed)
                throw new InvalidOperationException(SR.GetString("LE_InvalidOperation_Sealed"));
        }
        #endregion //Public
        
        #region Internal
        internal virtual Boolean VerifyMembersSealed()
        {
                // The default reports success; derived types can override it.
                return true;
        }
        #endregion //Internal

        #endregion //Methods
        #region Properties

        #region Public
        public bool IsSealed { get { return this.isSealed; } }
        #endregion //Public
        #endregion //Properties
    }
}
