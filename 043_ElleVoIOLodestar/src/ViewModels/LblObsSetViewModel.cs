/*
 * Displays an LBL observation set as its time, a count and a per-beacon list of observation rows.
 * Update replaces the stored set and then raises change notifications for the three shown
 * properties so bound views re-read them. The list is rebuilt from the set on every read, and the
 * empty setters accept assigned values and discard them.
 */
using ElleVo.IO.Lodestar.Models;
using System.Collections.Generic;
using System.ComponentModel;
using Caliburn.Micro;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Lodestar.ViewModels
{
    class LblObsSetViewModel : DataSentenceViewModel
    {
        public LblObsSetViewModel(LblObsSet dataSentence) : base(dataSentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            var newObject = dataSentence as LblObsSet;
            if (newObject == null)
                return;

            DataSentence = newObject;
            // These notifications must come after the assignment, so listeners that re-read the
            // properties see the new set.
            NotifyOfPropertyChange(() => ObsSetTime);
            NotifyOfPropertyChange(() => Count);
            NotifyOfPropertyChange(() => ObsList);
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "LBL Obs";
            }
        }

        private LblObsSet LblObsSet
        {
            get { return DataSentence as LblObsSet; }
        }


        [Category("LBL Obs")]
        [DisplayName("Time (LodeStar)")]
        public string ObsSetTime
        {
            get { return LblObsSet.ObsSetTime.ToString(@"hh\:mm\:ss\.ff"); }
            set { }
        }

        [DisplayName("Count")]
        public string Count
        {
            // Count comes from the set itself, not from the list built below, and the two are not
            // checked against each other.
            get { return LblObsSet.Count.ToString(); }
            set { }
        }

        [DisplayName("Obs List")]
        public List<LblObsViewModel> ObsList
        {
            get
            {
                // A new list of new row objects is built on each get, so changes made to returned
                // rows are not kept and repeated reads give different instances.
                var obsList = new List<LblObsViewModel>();
                foreach(var lblObs in LblObsSet.ReadOnlyLblObsList.Values)
                {
                    var obs = new LblObsViewModel
                    {
                        BeaconAddress = lblObs.beacon.BeaconAddress,
                    };

                    // Time of flight and status are only filled when the observation or its status
                    // exists; otherwise those rows keep LblObsViewModel's defaults.
                    if (lblObs.obs != null)
                        obs.TimeOfFlight = lblObs.obs.TravelTime;


                    if(lblObs.obsStatus != null)
                        obs.Status = lblObs.obsStatus.RejectionStatus.ToString();

                    obsList.Add(obs);
                }

                return obsList;
            }
            set { }
        }


    }
}
