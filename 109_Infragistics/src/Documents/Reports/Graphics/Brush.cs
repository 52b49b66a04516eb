using System;
using SDrawing = System.Drawing;


namespace Infragistics.Documents.Reports.Graphics
{
    /// <summary>
    /// Base Brush class
    /// </summary>
    internal abstract class Brush : SealableBase
    {
        #region Methods
        #region Protected
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Brush"/> class.
        /// </summary>
        protected Brush() { }
        #endregion //Protected

        #region Public
        /// <summary>
        /// Creates an exact copy of this brush.
        /// </summary>
        /// <returns>A Brush that is an exact copy of this brush.</returns>
        public abstract Brush Clone();
        #endregion //Public

        #region Internal

        /// <summary>
        /// .Net specific - returns native brush
        /// </summary>
        internal abstract SDrawing.Brush ToNative();
        #endregion //Internal

        #endregion //Methods

        #region Properties
        #region Public

        /// <summary>
        /// Gets the brush type.
        /// </summary>
        public abstract BrushType Type { get; }

        #endregion //Public
        #endregion //Properties
    }
}
