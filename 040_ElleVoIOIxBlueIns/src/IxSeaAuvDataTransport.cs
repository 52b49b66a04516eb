/*
 * Stream transport for the AUV data link whose OnDataReceived override ignores all received raw
 * data.
 */
using ElleVo.Common.Extensions;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.IxBlueIns
{
    public class IxSeaAuvDataTransport : StreamDataTransport
    {    
        internal IxSeaAuvDataTransport(StreamResource streamResource) : base(streamResource)
        {
        }

        protected override void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {            
        }
    }
}
