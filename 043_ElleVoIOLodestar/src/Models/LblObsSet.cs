/*
 * Groups LBL messages by beacon address so that the latest beacon, observation and status for each
 * beacon can be read together. Add and ReadOnlyLblObsList both lock the shared monitor, so writers
 * and readers on different threads see a consistent dictionary. Only a beacon message creates an
 * entry; observation and status messages attach only to a beacon already present.
 */
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// Holds the latest message of each kind for one beacon; each field stays null until its
    /// message arrives.
    /// </summary>
    public class LblObs
    {
        public PSonBcn beacon;
        public PSonLobs obs;
        public LblObservationStatus obsStatus;
    }

    public class LblObsSet : DataSentence
    {
        /// <summary>
        /// Public so outside code can take the same lock; every access to LblObsList in this class
        /// goes through it.
        /// </summary>
        public object monitor;

        public LblObsSet()
        {
            LblObsList = new Dictionary<int, LblObs>();
            ObsSetTime = default;
            monitor = new object();
        }

        Dictionary<int, LblObs> LblObsList { get; set; }
        public System.TimeSpan ObsSetTime { get; set; }

        public int Count { get; set; }

        public void Add(DataSentence dataSentence)
        {
            lock (monitor)
            {
                if (dataSentence is PSonBcn)
                {
                    var bcnMsg = dataSentence as PSonBcn;
                    ObsSetTime = bcnMsg.TimeStamp;
                    // A repeated beacon replaces the stored beacon but keeps the earlier
                    // observation and status on the same entry.
                    if (LblObsList.Keys.Contains(bcnMsg.BeaconAddress))
                    {
                        LblObsList[bcnMsg.BeaconAddress].beacon = bcnMsg;
                    }
                    else
                    {
                        var t = new LblObs
                        {
                            beacon = bcnMsg
                        };
                        LblObsList.Add(bcnMsg.BeaconAddress, t);
                    }
                }

                // This is not an else-if of the beacon check, but a beacon message matches neither
                // branch below, so it is handled only once.
                if (dataSentence is PSonLobs)
                {
                    var obsMsg = dataSentence as PSonLobs;
                    // Count rises for every observation, including ones dropped because no beacon
                    // with that address has been seen yet.
                    ++Count;
                    if (LblObsList.Keys.Contains(obsMsg.BeaconAddress))
                    {
                        LblObsList[obsMsg.BeaconAddress].obs = obsMsg;
                    }
                }
                else if (dataSentence is LblObservationStatus)
                {
                    var statMsg = dataSentence as LblObservationStatus;
                    if (LblObsList.Keys.Contains(statMsg.BeaconId))
                    {
                        LblObsList[statMsg.BeaconId].obsStatus = statMsg;
                    }
                }
            }

        }

        /// <summary>
        /// Builds a new dictionary of new LblObs holders under the lock, so later Add calls do not
        /// change it, though the message objects inside are shared.
        /// </summary>
        public Dictionary<int, LblObs> ReadOnlyLblObsList
        {
            get
            {
                var returnList = new Dictionary<int, LblObs>();
                lock (monitor)
                {
                    foreach (var mapItem in LblObsList)
                    {
                        var i = mapItem.Value;
                        var t = new LblObs
                        {
                            beacon = i.beacon,
                            obs = i.obs,
                            obsStatus = i.obsStatus
                        };
                        returnList.Add(mapItem.Key, t);
                    }

                }

                return returnList;
            }
        }

        public override ElleVo.NavViewCore.Observations.ViewModels.DataSentenceViewModel ViewModel => new ViewModels.LblObsSetViewModel(this);
    }
}
