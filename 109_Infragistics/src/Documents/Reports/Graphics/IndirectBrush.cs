using SDrawing = System.Drawing;


namespace Infragistics.Documents.Reports.Graphics
{
    /// <summary>
    /// Base Indirect Brush Class
    /// </summary>
    internal abstract class IndirectBrush : Brush
    {
        #region Methods
        #region Protected
        /// <summary>
        /// Initializes a new instance of the <see cref="T:IndirectBrush"/> class.
        /// </summary>
        protected IndirectBrush() { }
        #endregion //Protected
        #region Public
        /// <summary>
        /// Sets the absolute bounds and returns a direct brush.
        /// </summary>
        public abstract DirectBrush SetBounds(float x, float y, float width, float height);
        #endregion //Public
        #region Internal
        /// <summary>
        /// .Net specific - returns native brush
        /// </summary>
        internal override SDrawing.Brush ToNative() 
        {
            // An indirect brush has no native equivalent until SetBounds turns it into a direct
            // brush, so this always returns null and callers must handle that.
            return null;
        }
        #endregion //Internal
        #endregion //Methods

    }
}
