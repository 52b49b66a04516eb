namespace Infragistics.Documents.Reports.Graphics
{
    /// <summary>
    /// Base DirectBrush Class
    /// </summary>
    internal abstract class DirectBrush  : Brush
    {
        #region Methods
        #region Protected
        /// <summary>
        /// Initializes a new instance of the <see cref="T:DirectBrush"/> class.
        /// </summary>
        protected DirectBrush() { }
        #endregion //Protected
        #endregion //Methods
    }
}
