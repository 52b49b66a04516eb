/*
 * Shows incoming chat messages and sends typed ones. When the data context becomes a
 * ChatViewModel, the view subscribes to its service's MessageReceived event and appends each
 * message to the transcript. Pressing Return sends the input text through the same service.
 */
using ElleVo.NetworkService.Chat.ViewModels;
using ElleVo.NetworkService.Chat.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElleVo.NetworkService.Chat.Views
{
    /// <summary>
    /// Interaction logic for ChatView.xaml
    /// </summary>
    public partial class ChatView : System.Windows.Controls.UserControl
    {
        public ChatView()
        {
            InitializeComponent();
            // The subscription follows the DataContext, so replacing the view model moves the
            // event handler with it.
            this.DataContextChanged += ChatView_DataContextChanged;
        }

        private ChatViewModel chatViewModel;

        private ChatViewModel ChatViewModel
        {
            get => chatViewModel;
            set
            {
                // The old service is unsubscribed before the new one is subscribed, so the view
                // never listens to two services at once.
                if (value != chatViewModel)
                {
                    if (chatViewModel != null)
                    {
                        chatViewModel.ChatService.MessageReceived -= ChatService_MessageReceived;
                    }
                    chatViewModel = value;
                    if (chatViewModel != null)
                    {
                        chatViewModel.ChatService.MessageReceived += ChatService_MessageReceived;
                    }
                }
            }
        }

        private void ChatService_MessageReceived(object sender, ChatMessage e)
        {
            try
            {
                // For example, a message from sender "A" at 14:05 is appended as "[A : 14:05]
                // text" plus a newline; the time uses the current culture's short format.
                chatText.Text += $"[{e.Sender} : {e.TimeStamp.ToShortTimeString()}] {e.Message}" + Environment.NewLine;
                chatText.ScrollToEnd();
            }
            catch (Exception)
            {
            }
        }

        private void ChatView_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Any context that is not a ChatViewModel yields null, which only unsubscribes.
            ChatViewModel = this.DataContext as ChatViewModel;
        }

        private void messageText_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == Key.Return || e.Key == Key.Return)
            {
                SendMessageAsync();
            }
        }

        private async void SendMessageAsync()
        {
            if (chatViewModel is ChatViewModel viewModel)
            {
                try
                {
                    await viewModel.ChatService.SendMessageAsync(messageText.Text);
                    // The box is cleared only after the send completes without throwing, so unsent
                    // text stays for another try.
                    messageText.Text = string.Empty;
                }
                catch
                {
                }
            }
        }
    }
}
