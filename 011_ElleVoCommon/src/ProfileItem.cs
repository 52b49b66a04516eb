namespace ElleVo.Common
{
    /// <summary>
    /// One point of a profile chart.
    /// </summary>
    public class ProfileItem
    {
        public ProfileItem()
        {
        }

        public ProfileItem(double xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public double XValue { get; set; }

        public double YValue { get; set; }
    }
}
