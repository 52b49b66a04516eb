using ElleVo.SurveyLines.Models;

namespace ElleVo.SurveyLines.ViewModels
{
    /// <summary>
    /// The editor shown for the selection in the survey lines window: one line or several at once.
    /// </summary>
    public interface ISurveyLineViewModel
    {
        SurveyLine SurveyLine { get; }

        bool HasChanges();

        void SaveChanges();

        void RevertChanges();
    }
}
