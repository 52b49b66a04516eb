/*
 * Turns an observation into an array of formatted strings.
 */
namespace ElleVo.NavViewCore.Observations {
    public interface IObservationFormatter {
        string[] FormatObs(Observation obs);
    }
}
