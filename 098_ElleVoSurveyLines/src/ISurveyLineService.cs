using System;
using System.Collections.Generic;
using ElleVo.Common.Events;
using ElleVo.SurveyLines.Models;

namespace ElleVo.SurveyLines
{
    /// <summary>
    /// Read side of the survey lines: the current lines and the events raised as lines come and go.
    /// </summary>
    public interface ISurveyLineProvider
    {
        /// <summary>
        /// A snapshot of the lines; changes to it do not reach the service.
        /// </summary>
        IList<SurveyLine> SurveyLines { get; }

        event EventHandler<EventArgs<SurveyLine>> SurveyLineAdded;
        event EventHandler<EventArgs<SurveyLine>> SurveyLineRemoved;
    }

    /// <summary>
    /// Exposes the survey line service to the application: loading with the project, adding,
    /// removing and copying lines.
    /// </summary>
    public interface ISurveyLineService : ISurveyLineProvider
    {
        void Load();

        void Add(SurveyLine surveyLine);

        void Remove(SurveyLine surveyLine);

        /// <summary>
        /// Adds a copy of the line under a new id and unique name, as the options say.
        /// </summary>
        void CopyLine(SurveyLine surveyLine, CopyLineOptions options);
    }
}
