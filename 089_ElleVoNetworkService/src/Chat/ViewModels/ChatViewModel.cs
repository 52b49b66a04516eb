/*
 * Presents the chat service as a tool pane titled "Chat" that prefers the left side. Each import
 * gets a new view model built around the injected ChatService.
 */
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.NetworkService.Chat.Models;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;

namespace ElleVo.NetworkService.Chat.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ChatViewModel : Tool
    {
        [ImportingConstructor]
        public ChatViewModel(ChatService chatService)
        {
            ChatService = chatService;
            DisplayName = "Chat";
        }

        public ChatService ChatService { get; }

        public override PaneLocation PreferredLocation => PaneLocation.Left;
    }
}
