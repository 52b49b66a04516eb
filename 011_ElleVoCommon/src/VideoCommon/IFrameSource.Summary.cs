using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ElleVo.Common.VideoCommon
{
    /// <summary>
    /// A source of video frames that can also grab the screen and read QR codes.
    /// </summary>
    public partial interface IFrameSource
    {
    }
}
