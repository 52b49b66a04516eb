/*
 * Wraps a SurveyLine model for list display, exposing its Id, Name and Category read-only; Create
 * only calls the constructor.
 */
using Caliburn.Micro;
using ElleVo.SurveyLines.Models;
using System;

namespace ElleVo.SurveyLines.ViewModels
{
    public class SurveyLineItemViewModel : PropertyChangedBase
    {
        public static SurveyLineItemViewModel Create(SurveyLine value)
        {
            return new SurveyLineItemViewModel(value);
        }

        public SurveyLineItemViewModel(SurveyLine value)
        {
            SurveyLine = value;
        }

        public SurveyLine SurveyLine { get; }

        /// <summary>
        /// These values are read from the model on each access and raise no change notification.
        /// </summary>
        public Guid Id => SurveyLine.Id;

        public string Name => SurveyLine.Name;

        public string Category => SurveyLine.Category;
    }
}
