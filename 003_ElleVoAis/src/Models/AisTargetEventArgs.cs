/*
 * Carries an AIS target to event handlers. The implicit conversion lets an AisTarget be passed
 * wherever these arguments are expected, creating a new wrapper on each conversion.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ElleVo.Common.Ais;

namespace ElleVo.Ais.Models
{
    [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
    internal class AisTargetEventArgs : EventArgs
    {
        #region OPERATORS

        public static implicit operator AisTargetEventArgs(AisTarget value)
        {
            return new AisTargetEventArgs(value);
        }

        #endregion //OPERATORS

        #region CONSTRUCTORS

        public AisTargetEventArgs(IAisTarget value)
        {
            this.AisTarget = value;
        }

        #endregion //CONSTRUCTORS

        #region PUBLIC PROPERTIES

        /// <summary>
        /// The setter is private, so the target cannot be replaced after construction.
        /// </summary>
        public IAisTarget AisTarget { get; private set; }

        #endregion //PUBLIC PROPERTIES

    } //end of class AisTargetEventArgs

} //end of namespace ElleVo.Ais.Models
