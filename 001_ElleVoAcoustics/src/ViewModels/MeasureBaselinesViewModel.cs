/*
 * Lists the LBL arrays of the AcousticsModule found through IoC. Whenever an array is selected, it
 * rebuilds Baselines with one entry for each unordered pair of that array's beacons. If there is
 * no module, or reading the arrays throws, the array list stays empty. Dispose clears both lists.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    /// <summary>
    /// The baselines of an LBL array: one row for each pair of its beacons, to be measured.
    /// </summary>
    public class MeasureBaselinesViewModel : PropertyChangedBase, IDisposable
    {
        private LblArray selectedLblArray;

        public MeasureBaselinesViewModel()
        {
            LblArrays = new BindableCollection<LblArray>();
            Baselines = new BindableCollection<LblBaseline>();

            var module = IoC.GetAll<IModule>().OfType<AcousticsModule>().FirstOrDefault();

            try
            {
                if (module != null)
                    LblArrays.AddRange(module.LblArrays);
            }
            catch (Exception)
            {
                // No beacon database: no arrays to measure.
            }
        }

        public BindableCollection<LblArray> LblArrays { get; private set; }

        public BindableCollection<LblBaseline> Baselines { get; private set; }

        public LblArray SelectedLblArray
        {
            get { return selectedLblArray; }
            set
            {
                selectedLblArray = value;
                NotifyOfPropertyChange(() => SelectedLblArray);

                // Clearing first means a null selection leaves no rows, and a new selection never
                // mixes with the previous array's pairs.
                Baselines.Clear();
                if (selectedLblArray != null)
                {
                    var beacons = selectedLblArray.Beacons;
                    // j starts after i, so each pair appears once and no beacon is paired with
                    // itself. For example, 4 beacons give 4·3/2 = 6 baselines (0-1, 0-2, 0-3, 1-2,
                    // 1-3, 2-3), while fewer than two beacons give none.
                    for (int i = 0; i < beacons.Count; i++)
                        for (int j = i + 1; j < beacons.Count; j++)
                            Baselines.Add(new LblBaseline
                            {
                                FromBeacon = beacons[i],
                                ToBeacon = beacons[j],
                                FromName = beacons[i].Name,
                                ToName = beacons[j].Name
                            });
                }
            }
        }

        public void Dispose()
        {
            Baselines.Clear();
            LblArrays.Clear();
        }
    }
}
