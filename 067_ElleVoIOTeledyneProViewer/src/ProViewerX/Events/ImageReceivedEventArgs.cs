/*
 * Event data carrying one ISonarImage to handlers; the constructor sets it and handlers can only
 * read it.
 */
using System;
using ElleVo.IO.TeledyneProViewer.ProViewerX.Interfaces;


namespace ElleVo.IO.TeledyneProViewer.ProViewerX.Events
{
    public class ImageReceivedEventArgs : EventArgs
    {
        public ImageReceivedEventArgs(ISonarImage image)
        {
            Image = image;
        }

        public ISonarImage Image { get; private set; }
    }
}
