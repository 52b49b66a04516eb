/*
 * Publishes an articulated frame's state to the pub/sub service at a limited rate. Each
 * StateChanged event from the frame is checked against the time of the last accepted event, and at
 * most one publish job is queued per UpdateInterval. An event that arrives inside the interval is
 * dropped, not deferred. The queued job reads the frame's state when it runs, so it sends the
 * newest state rather than the state that triggered it. The subscription made in the constructor
 * is released in OnCleanup.
 */
using ElleVo.Common.Time;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using System;
using System.Linq;
using System.Threading;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.NetworkServices
{
  internal class ArticulatedFrameNetworkPublisher : PublishingDataLink
  {
    #region Members

    internal static readonly Guid StateTopicId = Guid.Parse("817FEE8F-4F06-4DC1-ABFF-7FCB1AEF7949");
    private readonly IWebServiceController webController;
    private readonly LocalArticulatedFrame articulatedFrame;
    private static readonly TimeSpan DefaultMinPublishInterval = TimeSpan.FromSeconds(2.0);

    #endregion

    #region Constructors

    public ArticulatedFrameNetworkPublisher(LocalArticulatedFrame articulatedFrame, IWebServiceController webController) :
      base(webController.JobRunner)
    {
      this.webController = webController;

      this.articulatedFrame = articulatedFrame;

      // initial values
      this.lastUpdateTime = TimeSpan.Zero;
      this.UpdateInterval = DefaultMinPublishInterval;

      // Unsubscribed in OnCleanup; without that, the frame would keep this publisher alive and
      // keep queuing jobs.
      articulatedFrame.StateChanged += OnStateChanged;
    }

    #endregion

    #region DataLink Overrides

    public override Guid Id => articulatedFrame.Id;

    public override string Name => articulatedFrame.Name;

    public override string Description => articulatedFrame.Description;

    #endregion

    #region Event Handlers

    public void OnStateChanged(object sender, EventArgs e)
    {
      // Example with the default 2 s interval: events at 10.0 s, 11.5 s and 12.1 s queue jobs at
      // 10.0 s and 12.1 s. The event at 11.5 s is skipped, since 1.5 s is less than 2 s.
      var now = TimeController.SystemNow;

      var elapsedSinceLastUpdate = now - lastUpdateTime;
      if (elapsedSinceLastUpdate >= UpdateInterval)
      {
        AddJob(PublishData);
        lastMessage = "Publish state.";

        // The timestamp advances when the job is queued, not when it runs or succeeds.
        lastUpdateTime = now;
        nextUpdateTime = now + UpdateInterval;
      }
    }

    /// <summary>
    /// Runs later on the job runner, so the frame's state may have changed again since the event
    /// that queued it.
    /// </summary>
    private void PublishData(CancellationToken token)
    {
      var state = articulatedFrame.State;
      // An absent or Invalid state publishes nothing. The interval has still been consumed, so the
      // next publish waits for the next accepted event.
      if (state != null && state != ArticulatedFrameState.Invalid)
      {
        var dto = new ArticulatedFrameDataDto
        {
          Id = articulatedFrame.Id,
          LastModifiedUtc = state.LastModifiedUtc,
          Latitude = state.Geographic2D.Lat.DecimalDegrees,
          Longitude = state.Geographic2D.Lon.DecimalDegrees,
          Elevation = state.Elevation.Metres,
          Heading = state.Heading.DecimalDegrees,
          Pitch = state.Pitch.DecimalDegrees,
          Roll = state.Roll.DecimalDegrees,
          FrameObsData =
            articulatedFrame.Frames.Where(i => i.ObservationState != null &&
                                               i.ObservationState != FrameObservationState.Invalid)
              .Select(i => new FrameObsDataDto
              {
                Id = i.Id,
                Rotation = i.ObservationState.Rotation.DecimalDegrees,
                Dx = i.ObservationState.Dx.Metres,
                Dy = i.ObservationState.Dy.Metres,
                Dz = i.ObservationState.Dz.Metres
              }).ToList()
        };

        // The payload is keyed by the frame's Id.
        webController.PubSubClient.Publish(articulatedFrame.Id, dto);
      }
    }

    protected override void OnCleanup()
    {
      articulatedFrame.StateChanged -= OnStateChanged;
    }

    #endregion
  }
}
