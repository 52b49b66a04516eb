/*
 * Keeps a route's profile in step with the route and its DTM provider by rebuilding it when the
 * route changes or a DTM is loaded, added or removed. Each trigger either clears the profile at
 * once, when the route does not want one, or starts a background rebuild. Rebuilds share one
 * cancellation source field, so each new run cancels the token of the run before it. Cleanup
 * detaches all four event handlers.
 */
using System;
using ElleVo.NavViewCore.DTM;
using System.Threading;
using ElleVo.Geodetics;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.Routes
{
    public class RouteProfileCreationStrategy
    {
        private readonly IDtmService dtmProvider;

        private readonly Route route;
        private CancellationTokenSource tokenSource;

        public RouteProfileCreationStrategy(Route route, IDtmService dtmProvider)
        {
           
            if(route == null) { throw new ArgumentNullException(); }
            if(dtmProvider == null) { throw new ArgumentNullException(); }

            this.route = route;
            this.dtmProvider = dtmProvider;

            dtmProvider.Loaded += OnDtmProviderLoaded;
            dtmProvider.DtmAdded += OnDtmAdded;
            dtmProvider.DtmRemoved += OnDtmRemoved;
            route.Changed += OnRouteChanged;


        }


        private void OnDtmProviderLoaded(object sender, EventArgs e)
        {

            UpdateProfile();
        }

        private void OnRouteChanged(object sender, EventArgs e)
        {
            UpdateProfile();
        }

        private void UpdateProfile()
        {
            if (!route.GenerateProfile)
            {
                route.UpdateProfile(null);
                return;
            }
            else
            {
                // Fire-and-forget: the caller does not wait, and a faulted task is only written to
                // trace output.
                Task.Run(() => UpdateProfileAsync()).ContinueWith((t) => { if (t.IsFaulted) { System.Diagnostics.Trace.WriteLine(t); return; } });
            }

        }


        private async Task UpdateProfileAsync()
        {
            

            var cts = new CancellationTokenSource();
            var token = cts.Token;
            // Atomically publishes this run's source and cancels the previous run's token, if
            // there is one, so an older rebuild still running can observe cancellation.
            Interlocked.Exchange(ref tokenSource, cts)?.Cancel();

            try
            {
                await Task.Run(() =>
               {
                   var forwardSegments = route.GetForwardSegments(Geodesy.Instance.Working, false, false);

                   var profile = RouteProfile.Create(forwardSegments, dtmProvider, route.ProfileInterval, token);


                   // Runs on a thread-pool thread, so the route receives the profile off the
                   // caller's thread.
                   route.UpdateProfile(profile);
                  
               });

                return;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Unable to create profile for {(route != null ? route.Name : "--")} : {ex.Message}");
            }
            finally
            {
                // Overlapping runs share this field, so a finishing run only clears and disposes
                // its own source if a newer run has not replaced it.
                if (Interlocked.CompareExchange(ref tokenSource, null, cts) == cts)
                {
                    cts.Dispose();
                }
            }
            
        }

        /// <summary>
        /// Call this before discarding the object so the route and provider stop invoking it; a
        /// rebuild already running still finishes.
        /// </summary>
        public void Cleanup()
        {
            dtmProvider.Loaded -= OnDtmProviderLoaded;
            route.Changed -= OnRouteChanged;
            dtmProvider.DtmAdded -= OnDtmAdded;
            dtmProvider.DtmRemoved -= OnDtmRemoved;

        }

        private void OnDtmRemoved(object sender, IQueryableDtm e)
        {
            UpdateProfile();
        }

        private void OnDtmAdded(object sender, IQueryableDtm e)
        {
            UpdateProfile();
        }
    }
}
