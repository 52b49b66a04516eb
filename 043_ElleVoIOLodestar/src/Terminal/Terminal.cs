using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElleVo.IO.Lodestar.Terminal
{
    /// <summary>
    /// A text box that works as a command line: the text after the last prompt is the command,
    /// and Enter hands it on through CommandEntered.
    /// </summary>
    public class Terminal : TextBox
    {
        public const string Prompt = "> ";

        private int promptEnd;

        public Terminal()
        {
            AcceptsReturn = false;
            TextWrapping = System.Windows.TextWrapping.Wrap;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        public event EventHandler<CommandEventArgs> CommandEntered;

        /// <summary>
        /// Starts a new line with a prompt; what is typed after it is the next command.
        /// </summary>
        public void InsertNewPrompt()
        {
            if (Text.Length > 0 && !Text.EndsWith("\n"))
                AppendText(Environment.NewLine);
            AppendText(Prompt);
            promptEnd = Text.Length;
            CaretIndex = promptEnd;
            ScrollToEnd();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var raw = promptEnd <= Text.Length ? Text.Substring(promptEnd).Trim() : string.Empty;
                AppendText(Environment.NewLine);
                CommandEntered?.Invoke(this, new CommandEventArgs(new Command(raw)));
                InsertNewPrompt();
                e.Handled = true;
                return;
            }

            // The text before the prompt is the session's history and is not edited.
            if ((e.Key == Key.Back && CaretIndex <= promptEnd) || CaretIndex < promptEnd)
            {
                CaretIndex = Text.Length;
                if (e.Key == Key.Back)
                    e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        public class Command
        {
            public Command(string raw)
            {
                Raw = raw;
            }

            public string Raw { get; }
        }

        public class CommandEventArgs : EventArgs
        {
            public CommandEventArgs(Command command)
            {
                Command = command;
            }

            public Command Command { get; }
        }
    }
}
