/*
 * Breaks an ErrorEllipse into three displayed children: semi-major axis, semi-minor axis and
 * orientation azimuth. UpdateData copies each property of the ellipse into its child, and the
 * ellipse itself is not kept in a field.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;
using System;

namespace ElleVo.BigTextView.Models
{
    public class ErrorEllipseText : TextItem
    {
        private readonly TextItem<Length> semiMajorAxisText;
        private readonly TextItem<Length> semiMinorAxisText;
        private readonly TextItem<Angle> azimuthText;
        /// <summary>
        /// The axes use the distance formatter; the azimuth uses the display angle formatter
        /// without NormalizePositive.
        /// </summary>
        public ErrorEllipseText(IUniqueName item) : base(item)
        {
            semiMajorAxisText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Semi Major Axis"), o => o.ToDistanceString());
            semiMinorAxisText = new TextItem<Length>(UniqueName.CreateForNamespace(item.Id, "Semi Minor Axis"), o => o.ToDistanceString());
            azimuthText = new TextItem<Angle>(UniqueName.CreateForNamespace(item.Id, "Azimuth"), o => o.ToDisplayAngleString());
            
            AddItem(semiMajorAxisText);
            AddItem(semiMinorAxisText);
            AddItem(azimuthText);
        }

        /// <summary>
        /// Each child is fed one ellipse property, read at the time of the call with no checks or
        /// conversion.
        /// </summary>
        public void UpdateData(TimeSpan systemTime, ErrorEllipse errorEllipse)
        {
            semiMajorAxisText.UpdateData(systemTime, errorEllipse.SemiMajorAxis);
            semiMinorAxisText.UpdateData(systemTime, errorEllipse.SemiMinorAxis);
            azimuthText.UpdateData(systemTime, errorEllipse.Azimuth);
        }
    }
}
