// Stand-in for MFORMATSLib: the enumerations ElleVo.Video names (device and format kinds, colour formats, clone/text/overlay flags, rectangle units).
using System;

namespace MFORMATSLib
{
    public enum eMFDeviceType
    {
        eMFDT_Video = 0,
        MF_DEVICE_TYPE_VIDEO = eMFDT_Video,
    }

    public enum eMFormatType
    {
        eMFT_Input = 0,
        MF_FORMAT_VIDEO = 1,
    }

    /// <summary>
    /// Pixel (FourCC) formats a frame can be converted to.
    /// </summary>
    public enum eMFCC
    {
        eMFCC_Default = 0,
        MFCC_RGB24 = 1,
        rgba = 2,
    }

    public enum eMVideoFormat
    {
        M_RGB32 = 1,
    }

    [Flags]
    public enum eMFrameClone
    {
        MFrameCloneData = 0x1,
        MFrameCloneProps = 0x2,
        MFrameCloneAvPropsFields = 0x4,
        M_CLONE_AS_READ_WRT_PTR = 0x8,
    }

    [Flags]
    public enum eMFTextFlags
    {
        MF_TEXT_TRANSPARENT = 0x1,
        MF_TEXT_FRAMED = 0x2,
        M_TEXTFLAG_CLIP_TO_STRING = 0x4,
    }

    [Flags]
    public enum eMFOverlayFlags
    {
        M_USE_OVERLAY_AS_MASK = 0x1,
    }

    /// <summary>
    /// How the numbers of an MF_RECT are read; M_DIRECT means pixels.
    /// </summary>
    public enum eMFRectType
    {
        M_DIRECT = 1,
    }
}
