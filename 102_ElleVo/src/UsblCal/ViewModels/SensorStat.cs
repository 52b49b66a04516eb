/*
 * Display values for one sensor row; its auto-properties raise no change notifications themselves.
 */
namespace ElleVo.UsblCal.ViewModels
{
    public class SensorStat : Caliburn.Micro.Screen
    {
        public bool Status { get; set; }

        public string DataSourceName { get; set; }

        public string LastObservation { get; set; }

        public string Age { get; set; }
    }
}
