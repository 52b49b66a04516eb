/*
 * Feeds the USBL calibration with vessel and USBL observations streamed from a remote server over
 * gRPC. The factory builds a RemoteDataObserver and starts its MonitorAsync loop on the thread
 * pool. That loop reads a server stream of raw data messages for one calibration id and keeps the
 * newest value of each observation type in properties that callers poll. UsblDataSnapshot bundles
 * one observation of each type with a validity flag. Disposing the observer cancels the token the
 * loop was started with, which stops the stream read.
 */
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Protobuf.Observations;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.RemoteControl.UsblCals
{
   public class RemoteDataObserverFactory : IDataObserverFactory
   {
      /// <summary>
      /// Shared by every observer this factory creates.
      /// </summary>
      RemoteUsblCal.RemoteUsblCalClient client;
      public RemoteDataObserverFactory(RemoteUsblCal.RemoteUsblCalClient client)
      {
         this.client = client;
      }

      public IUsblCalDataObserver Create(int databaseId, IHaveDataObserverSettings settings)
      {
         // Create returns at once while monitoring runs in the background. Each Last* property of
         // the returned observer stays null until the first message carrying that kind of
         // observation arrives.
         var newObs = new RemoteDataObserver(client, databaseId, settings);
         Task monitorTask = Task.Run(() =>
         {
            return newObs.MonitorAsync(new CancellationTokenSource());
         });
         return newObs;
      }
   }

   class UsblDataSnapshot
   {
      public UsblDataSnapshot(Geographic2DObservation geo2D, HeadingObservation heading, ElevationObservation elevation, PitchRollObservation pitchRoll, UsblObservation usbl, bool isValid)
      {
         Geo2D = geo2D;
         Heading = heading;
         PitchRoll = pitchRoll;
         Elevation = elevation;
         UsblObs = usbl;
         IsValid = isValid;
      }

      public Geographic2DObservation Geo2D { get; }
      public HeadingObservation Heading { get; }
      public ElevationObservation Elevation { get; }
      public PitchRollObservation PitchRoll { get; }
      public UsblObservation UsblObs { get; }
      public bool IsValid { get; }
   }

   /// <summary>
   /// Holds the latest observation of each kind received from the remote stream, for the
   /// calibration identified by databaseId.
   /// </summary>
   class RemoteDataObserver : IUsblCalDataObserver, IDisposable
   {
      RemoteUsblCal.RemoteUsblCalClient client;
      IHaveDataObserverSettings settings;
      private readonly int databaseId;
      CancellationTokenSource token;
      public RemoteDataObserver(RemoteUsblCal.RemoteUsblCalClient client, int databaseId, IHaveDataObserverSettings settings)
      {
         this.databaseId = databaseId;
         this.client = client;
         this.settings = settings;

         // The data source names are copied once here, so later changes to the settings' data
         // sources do not show up in these properties.
         Geo2DName = settings.Geographic2DVesselDataSource.Name;
         ElevationName = settings.ElevationVesselDataSource.Name;
         HeadingName = settings.HeadingVesselDataSource.Name;
         PitchRollName = settings.PitchRollVesselDataSource.Name;
         UsblName = settings.UsblSystemDataSource.Name;
      }

      /// <summary>
      /// The token is kept in a field so Dispose can cancel it. The loop ends when the server
      /// completes the stream (MoveNext returns false) or when the token is cancelled.
      /// </summary>
      public async Task MonitorAsync(CancellationTokenSource token)
      {
         this.token = token;

         StateRequest request = new StateRequest { CalId = databaseId };
         // The using block disposes the gRPC call however the loop exits.
         using (var response = client.MonitorRawData(request, null, null, token.Token))
         {
            while (await response.ResponseStream.MoveNext(token.Token))
            {
               var obs = response.ResponseStream.Current;
               // A message may carry only some observation types. Null fields leave the previous
               // value in place, so the five Last* properties can come from different messages.
               if (obs.Geo2D != null)
                  LastGeographic2d = obs.Geo2D.FromDto();

               if (obs.Elevation != null)
                  LastElevation = obs.Elevation.FromDto();

               if (obs.Heading != null)
                  LastHeading = obs.Heading.FromDto();

               if (obs.PitchRoll != null)
                  LastPitchRoll = obs.PitchRoll.FromDto();

               if (obs.Usbl != null)
                  LastUsbl = obs.Usbl.FromDto();
            }
         }
      }

      #region Implementation of IDataObserver

      /// <summary>
      /// If Dispose runs before MonitorAsync has stored a token, there is nothing to cancel.
      /// </summary>
      public void Dispose()
      {
         token?.Cancel();
      }

      public Geographic2DObservation LastGeographic2d { get; private set; }
      public ElevationObservation LastElevation { get; private set; }
      public HeadingObservation LastHeading { get; private set; }
      public PitchRollObservation LastPitchRoll { get; private set; }
      public UsblObservation LastUsbl { get; private set; }

      #endregion

      #region Implementation of IObserverDataSource

      public string Geo2DName { get; }
      public string ElevationName { get; }
      public string HeadingName { get; }
      public string PitchRollName { get; }
      public string UsblName { get; }
      public IEnumerable<DataSource> DataSources { get; }
      #endregion
   }

}
