using ElleVo.Common.Units;

namespace ElleVo.Common
{
    public partial class ErrorEllipse
    {
        /// <summary>
        /// Stands for "no error ellipse": both axes and the azimuth are Invalid.
        /// </summary>
        public static ErrorEllipse None { get; } = new ErrorEllipse(Length.Invalid, Length.Invalid, Angle.Invalid);
    }
}
