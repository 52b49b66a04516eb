/*
 * A data sentence that parses its message text into field definitions with ImportHelpers.ParseLine
 * as soon as it is constructed. It exposes the result through ParsedData and a
 * CustomTelegramViewModel.
 */
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.ConfigurableInput
{
    public class CustomTelegram : DataSentence
    {
        /// <summary>
        /// This constructor does no decoding, so ParsedData stays null.
        /// </summary>
        public CustomTelegram(TimeSpan systemTime) : base(systemTime)
        {
        }

        private ImportSettings importSettings;
        private List<FieldDefinition> parsedData;

        public CustomTelegram(TimeSpan systemTime, string message, ImportSettings importSettings) : base(systemTime)
        {
            SystemTime = systemTime;
            this.importSettings = importSettings;
            Decode(message);
        }

        public List<FieldDefinition> ParsedData => parsedData;

        private void Decode(string message)
        {
            parsedData = ImportHelpers.ParseLine(message, importSettings);
        }

        public override DataSentenceViewModel ViewModel =>
            new ViewModels.CustomTelegramViewModel(this);
    }
}
