/*
 * Carries a SharedRadius as event data. The implicit operator lets a SharedRadius be passed
 * directly as these arguments, and the explicit cast unwraps it.
 */
using System;

namespace ElleVo.Maps.Tools
{
    internal class SharedRadiusEventArgs : EventArgs
    {
        #region Construction
        public static implicit operator SharedRadiusEventArgs(SharedRadius value)
        {
            return new SharedRadiusEventArgs(value);
        }

        /// <summary>
        /// A null argument throws NullReferenceException here.
        /// </summary>
        public static explicit operator SharedRadius(SharedRadiusEventArgs e)
        {
            return e.SharedRadius;
        }

        public SharedRadiusEventArgs(SharedRadius value)
        {
            SharedRadius = value;
        }
        #endregion

        #region Properties
        public SharedRadius SharedRadius { get; private set; }
        #endregion
    }
}
