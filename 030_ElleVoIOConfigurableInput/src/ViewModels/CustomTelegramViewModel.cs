/*
 * Shows a CustomTelegram's parsed fields as rows of strings. CustomTelegramViewModel holds the
 * telegram as its data sentence. Each HandleUpdate replaces the contents of FieldViewModels with
 * one FieldViewModel per parsed field.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class FieldViewModel
    {
        public string Tag { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class CustomTelegramViewModel : DataSentenceViewModel<CustomTelegram>
    {
        public CustomTelegramViewModel(CustomTelegram telegram) 
            : base(null)
        {
            // The collection exists before DataSentence is assigned and is never replaced, only
            // refilled.
            FieldViewModels = new ObservableCollection<FieldViewModel>();
            this.DataSentence = telegram;
        }

        #region Properties

        [Category("Data")]
        [DisplayName("Name")]
        [Description("Name")]
        public override string Name
        {
            get
            {
                // The name falls back to "Custom Telegram" when there is no sentence or its name
                // is null.
                return DataSentence?.Name ?? "Custom Telegram";
            }
        }


        public ObservableCollection<FieldViewModel> FieldViewModels { get; }
        #endregion

        protected override void HandleUpdate()
        {
            // The list is cleared first, so a missing sentence leaves it empty and each update
            // shows only the current fields.
            FieldViewModels.Clear();
            if (DataSentence != null)
            {
                foreach (var field in DataSentence.ParsedData)
                {
                    this.FieldViewModels.Add(new FieldViewModel { Tag = field.Tag, Type = field.FieldType.ToString(), Value = field.GetFieldStringValue() });
                }
            }
        }
    }
}
