/*
 * Presents a stream data transport with its encoding set to ASCII at construction; all other
 * behavior comes from StreamDataTransportViewModel.
 */
using System;

namespace ElleVo.IODevice.IO.ViewModels
{
    [System.Obsolete("AsciiDataTransportViewModel is deprecated, use StreamDataTransportViewModel with desired DataEncoding instead.")]
    public class AsciiDataTransportViewModel : StreamDataTransportViewModel
    {
        public AsciiDataTransportViewModel(StreamDataTransport dataTransport) : base(dataTransport)
        {
            this.DataEncoding = DataEncoding.Ascii;
        }
    }
}
