/*
 * Creates the XPS Writer over the given memory stream, passing the stream straight to its
 * constructor.
 */
using System.IO;


namespace Infragistics.Documents.Reports.XPS
{
    internal static class WriterFactory
    {
        #region Methods
        #region Public
        public static Writer CreateWriter(MemoryStream stream)
        {
            return new Writer(stream);
        }
        #endregion //Public
        #endregion //Methods
    }
}
