/*
 * Edits a working copy of hyperbox settings and syncs its channel list with a remote JSON HTTP API
 * through HyperboxQuery. Edits go to Local while model holds the committed settings; HasChanges
 * compares the two, SaveChanges copies Local into model and RevertChanges copies model back. Get
 * pulls the channels from the endpoint into both copies, and SaveChangesAsync pushes each channel
 * that differs and then reloads with Get. One HttpClient is kept and rebuilt by the Client
 * property whenever the endpoint changes.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Video.Models;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElleVo.Video.ViewModels
{
    /// <summary>
    /// Hyperbox control VM
    /// </summary>
    class HyperboxControlViewModel : AsyncSaveableScreen
    {
        /// <summary>
        /// Construct from settings and buttons
        /// </summary>
        public HyperboxControlViewModel(HyperboxSettings settings, DialogButtons buttons = DialogButtons.OkCancelApply) :
            base(buttons)
        {
            DisplayName = "Hyperbox Control";
            // This client has no base address, so the first Client access replaces it with one
            // bound to the endpoint.
            client = new HttpClient();
            // ServicePointManager.SecurityProtocol is process-wide, so these TLS flags apply to
            // every HTTP connection in the process, not just this client.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            this.model = settings;
            Local = new HyperboxSettings(settings);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // The client is disposed on every deactivation, not only on close; setting it to null
            // makes the Client getter build a fresh one on next use.
            client?.Dispose();
            client = null;
        }

        /// <summary>
        /// Endpoint to control hyperbox
        /// </summary>
        public string ApiEndPoint
        {
            get => Local.ApiEndPoint;
            set
            {
                Local.ApiEndPoint = value;
                NotifyOfPropertyChange(nameof(ApiEndPoint));
            }
        }

        /// <summary>
        /// Local instance (parameters being edited)
        /// </summary>
        public HyperboxSettings Local { get; }

        private AsyncDelegateCommand getCommand;

        /// <summary>
        /// Get command to update parameters
        /// </summary>
        public ICommand GetCommand => getCommand ?? (getCommand = new AsyncDelegateCommand(
            () => Get(), () => CanGet()));

        /// <summary>
        /// HTTP client (created as needed for end point)
        /// </summary>
        private HttpClient Client
        {
            get
            {
                // Rebuilds when the endpoint text no longer matches the base address, e.g. after
                // ApiEndPoint is edited; new Uri throws on a malformed or relative endpoint, which
                // Get catches and shows.
                if (client == null || client.BaseAddress != new Uri(Local.ApiEndPoint))
                {
                    client?.Dispose();
                    client = new HttpClient { BaseAddress = new Uri(Local.ApiEndPoint) };
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }
                return client;
            }
        }

        /// <summary>
        /// Asynchronous Get (requires client)
        /// </summary>
        private async Task Get()
        {
            try
            {
                // Pending edits are committed first because RevertChanges at the end copies model
                // over Local and would otherwise discard them, such as a newly typed endpoint.
                if (HasChanges())
                {
                    SaveChanges();
                }
                Local.AvailableChannels.Clear();
                // Channels are fetched with one request per name, in sequence; a null result is
                // skipped rather than added.
                foreach (var n in await HyperboxQuery.GetChannelNames(Client))
                {
                    var channel = await HyperboxQuery.GetChannel(Client, n);
                    if (channel != null)
                    {
                        Local.AvailableChannels.Add(channel);
                    }
                }
                // The fetched list goes into the committed model, and RevertChanges then copies it
                // back into Local and refreshes bindings so both copies agree.
                model.UpdateChannels(Local.AvailableChannels);
                RevertChanges();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Can Get (always)
        /// </summary>
        public bool CanGet()
        {
            return true;
        }

        /// <summary>
        /// Check for changes
        /// </summary>
        public override bool HasChanges()
        {
            return !model.Equals(Local);
        }

        /// <summary>
        /// Save changes
        /// </summary>
        public override void SaveChanges()
        {
            model.UpdateFrom(Local);
        }

        /// <summary>
        /// Revert changes
        /// </summary>
        public override void RevertChanges()
        {
            Local.UpdateFrom(model);
            Refresh();
        }

        /// <summary>
        /// Save changes through Hyperbox API
        /// </summary>
        public override async Task SaveChangesAsync()
        {
            var anyChanges = false;
            try
            {
                for (var i = 0; i < Local.AvailableChannels.Count; i++)
                {
                    // Channels are paired by index, so the comparison assumes both lists hold the
                    // same channels in the same order.
                    if (!model.AvailableChannels[i].Equals(Local.AvailableChannels[i]))
                    {
                        anyChanges = true;
                        if (await HyperboxQuery.SetChannel(Client, Local.AvailableChannels[i]))
                        {
                            Trace.WriteLine("Successfully updated channel " + Local.AvailableChannels[i].Id);
                        }
                        else
                        {
                            // A failed update is only traced; the loop continues and model is
                            // still overwritten with Local afterwards.
                            Trace.WriteLine("Failed to update channel " + Local.AvailableChannels[i].Id);
                        }

                    }
                }
                model.UpdateFrom(Local);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            // Any attempted update triggers a reload so the device's reported state replaces what
            // was sent; this runs even when an exception was shown above.
            if (anyChanges)
            {
                await Get();
            }
        }

        private readonly HyperboxSettings model;
        private HttpClient client;
    }
}
