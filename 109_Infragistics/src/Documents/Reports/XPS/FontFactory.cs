/*
 * Builds an XPS font from a graphics font by serializing it to a stream, tagged with index and
 * relation id.
 */
namespace Infragistics.Documents.Reports.XPS
{
    internal class FontFactory
    {
        #region Methods
        #region Public
        public static Font CreateFont(int index, int relationId, Graphics.Font font)
        {
            return new Font(index, relationId, font.ToStream());
        }
        #endregion //Public
        #endregion //Methods
    }
}
