/*
 * Lets a calculation expose and reset its vertical speed filter period.
 */
namespace ElleVo.Calculations.Models
{
    public interface IHaveVerticalSpeedFilter
    {
        int VerticalSpeedFilterPeriod { get; set; }

        void ResetVerticalSpeedFilter();
    }
}
