// Stand-in for MFORMATSLib: the property and rectangle structures (the fields ElleVo.Video reads and sets).
namespace MFORMATSLib
{
    public struct M_VID_PROPS
    {
        public eMVideoFormat eVideoFormat;
        public eMFCC fccType;
        public int nWidth;
        /// <summary>Negative for a top-down image.</summary>
        public int nHeight;
        public int nRowBytes;
    }

    public struct M_AV_PROPS
    {
        public M_VID_PROPS vidProps;
    }

    public struct MF_RECT
    {
        public eMFRectType eRectType;
        public double dblPosX;
        public double dblPosY;
        public double dblWidth;
        public double dblHeight;
    }
}
