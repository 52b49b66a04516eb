/*
 * Receives articulated frame messages through the web controller's pub-sub client and feeds them
 * into one ArticulatedFrame. The constructor subscribes to the topic keyed by the frame's Id, and
 * OnCleanup unsubscribes from it. For each message, the per-frame rotation and translations are
 * turned into FrameObservationState objects and handed to the frames with matching Ids. After
 * that, the body position and attitude are passed to UpdateBody. The link status fields are
 * updated on success, and any exception only increments failureCount.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using System.Linq;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.NetworkServices
{
    class ArticulatedFrameNetworkSubscriber : RemoteDataLink, ISubscriber<ArticulatedFrameDataDto>
    {
        private readonly ArticulatedFrame articulatedFrame;
        private readonly IWebServiceController webController;

        public ArticulatedFrameNetworkSubscriber(ArticulatedFrame articulatedFrame, IWebServiceController webController)
        {
            this.articulatedFrame = articulatedFrame;
            this.webController = webController;

            webController.PubSubClient.Subscribe<ArticulatedFrameDataDto>(articulatedFrame.Id, OnTopicPublished);
        }

        public override Guid Id => articulatedFrame.Id;

        public override string Name => articulatedFrame.Name;

        public override string Description => articulatedFrame.Description;

        public void OnTopicPublished(Guid topicId, ArticulatedFrameDataDto args)
        {
            try
            {
                // Messages for another Id return early and leave the link status untouched.
                if (args.Id != articulatedFrame.Id)
                {
                    return;
                }

                var timeSpan = TimeController.SystemFromUtc(args.LastModifiedUtc);
                // Raw values are read as degrees and metres.
                var result = args.FrameObsData.Select(i => new FrameObservationState { Id = i.Id, Rotation = Angle.FromDegrees(i.Rotation), Dx = Length.FromMetres(i.Dx), Dy = Length.FromMetres(i.Dy), Dz = Length.FromMetres(i.Dz) }).ToList();

                // An inner join, so frames with no entry keep their previous observation state,
                // and entries with unknown Ids are dropped.
                var joinList = articulatedFrame.Frames.Join(result, frame => frame.Id, obsState => obsState.Id, (frame, obsState) => new { Frame = frame, ObsState = obsState });

                foreach (var join in joinList)
                {
                    join.Frame.UpdateObservationState(join.ObsState);
                }

                articulatedFrame.UpdateBody(timeSpan,
                    new Geographic2D(Latitude.FromDegrees(args.Latitude), Longitude.FromDegrees(args.Longitude)),
                    Length.FromMetres(args.Elevation),
                    Angle.FromDegrees(args.Heading),
                    Angle.FromDegrees(args.Pitch),
                    Angle.FromDegrees(args.Roll));

                // Only reached when every step above succeeds; a success resets the failure count.
                isLinkOk = true;
                failureCount = 0;
                lastUpateTime = timeSpan;
                lastMessage = "Updated @ " + args.LastModifiedUtc.ToTimeUserString();                
            }
            catch
            {
                // The exception is swallowed, and isLinkOk is not changed here.
                failureCount++;
            }
        }

        protected override void OnCleanup()
        {
            // Unsubscribes by the same Id used when subscribing.
            webController.PubSubClient.Unsubscribe(articulatedFrame.Id);            
        }
    }
}
