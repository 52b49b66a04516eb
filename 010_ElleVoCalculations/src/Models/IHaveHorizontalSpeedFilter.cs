/*
 * Lets a calculation expose and reset its horizontal speed filter period.
 */
namespace ElleVo.Calculations.Models
{
    public interface IHaveHorizontalSpeedFilter
    {
        int HorizontalSpeedFilterPeriod { get; set; }

        void ResetHorizontalSpeedFilter();
    }
}
