/*
 * A labelled text-box control model whose Text raises a change notification through
 * OnPropertyChanged only when the string value differs.
 */
using Caliburn.Micro;
using System.ComponentModel;

namespace ElleVo.Modules.Ribbon.Models
{
    public class TextBoxData : ControlData
    {
        private string _text;

        /// <summary>
        /// Only a label constructor exists, so every text box must be given a label.
        /// </summary>
        public TextBoxData(string label)
            : base(label)
        {

        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                }
            }
        }
    }
}
