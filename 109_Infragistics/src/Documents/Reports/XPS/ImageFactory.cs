/*
 * Wraps a graphics image as an XPS image, passing the index, relation id and transparent color
 * straight to its constructor.
 */
using Infragistics.Documents.Reports.Graphics;


namespace Infragistics.Documents.Reports.XPS
{
    internal class ImageFactory
    {
        #region Methods
        #region Public
        public static Image Create(int index, int relationId, Infragistics.Documents.Reports.Graphics.Image image, Color transparentColor)
        {
            return new Image(index, relationId, image, transparentColor);
        }
        #endregion //Public
        #endregion //Methods
    }
}
